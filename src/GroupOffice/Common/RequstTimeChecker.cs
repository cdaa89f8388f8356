/*
 * Keeps one RequestTimeChecker per string key in a lazily created singleton factory, so callers
 * using the same key share a last access time and a last result object. A checker measures seconds
 * since the last ResetLastedTime call and returns whatever was stored with SetLastedResultObject.
 */
using System;
using System.Collections;

namespace GroupOffice.Common
{
    public class RequstTimeCheckerFactory
    {
        private Hashtable map { get; set; }
        public static RequstTimeCheckerFactory instance;

        private RequstTimeCheckerFactory()
        {
        }

        public static RequstTimeCheckerFactory getInstance()
        {
            if (instance == null)
            {
                instance = new RequstTimeCheckerFactory();
                instance.map = new Hashtable();
            }
            return instance;
        }

        public RequestTimeChecker getChecker(string key)
        {
            // The Hashtable indexer returns null for a missing key, which triggers creation; a
            // null key throws.
            RequestTimeChecker rtc = (RequestTimeChecker)map[key];
            if (rtc == null)
            {
                rtc = new RequestTimeChecker();
                map.Add(key, rtc);
            }

            return rtc;
        }
    }

    public class RequestTimeChecker
    {
        /// <summary>
        /// Before the first ResetLastedTime, elapsed time is measured from 1970, so
        /// GetLastAccessDiffSec returns an interval of decades.
        /// </summary>
        private DateTime lastAccessTime = Convert.ToDateTime("01/01/1970");
        private Object lastResultObject;

        public double GetLastAccessDiffSec()
        {
            return (DateTime.Now - lastAccessTime).TotalSeconds;
        }

        public DateTime GetLastedAccessTime()
        {
            return lastAccessTime;
        }

        public void SetLastedResultObject(Object obj)
        {
            this.lastResultObject = obj;
        }

        public Object GetLastedResultObject()
        {
            return lastResultObject;
        }

        public void ResetLastedTime()
        {
            this.lastAccessTime = DateTime.Now;
        }
    }
}
