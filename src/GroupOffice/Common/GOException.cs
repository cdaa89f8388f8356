/*
 * Exception carrying a result code, a message and an optional related object.
 */
using System;

namespace GroupOffice.Common
{
    public class GOException : Exception
    {
        public string GoCode { get; set; }
        public string GoMessage { get; set; }
        public object refobj { get; set; }

        public GOException(string goCode, string goMessage) : this(goCode, goMessage, null)
        {
        }

        /// <summary>
        /// Example: code "C007" and message "fail" give Message "C007 fail"; the two-argument
        /// constructor leaves refobj null.
        /// </summary>
        public GOException(string goCode, string goMessage, object refobj) : base(goCode + " " + goMessage)
        {
            this.GoCode = goCode;
            this.GoMessage = goMessage;
            this.refobj = refobj;
        }
    }
}
