/*
 * Carries paging state as strings for data-contract serialization; each property's own name
 * becomes its serialized key.
 */
using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace GroupOffice.Common
{
    [Serializable]
    [DataContract]
    public class PageData
    {
        public const String LASTPAGE_FALSE = "false";
        
        public const String LASTPAGE_TRUE = "true";

        [DataMember]
        public String page { get; set; }
        
        [DataMember]
        public String offset { get; set; }

        [DataMember]
        public String total { get; set; }

        /// <summary>
        /// Kept as text, not a bool; the LASTPAGE constants give its two string forms.
        /// </summary>
        [DataMember]
        public String lastPage { get; set; }
        
    }
}
