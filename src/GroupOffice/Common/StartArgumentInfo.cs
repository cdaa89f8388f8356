/*
 * Holds start arguments as key/value pairs, in a dictionary created empty so callers can add
 * entries without a null check.
 */
using System.Collections.Generic;

namespace GroupOffice.Common
{
    /// <summary>
    /// 실행 인자 (key=value)
    /// </summary>
    public class StartArgumentInfo
    {
        public StartArgumentInfo()
        {
            ArgumentDictionary = new Dictionary<string, string>();
        }

        public Dictionary<string, string> ArgumentDictionary { get; set; }
    }
}
