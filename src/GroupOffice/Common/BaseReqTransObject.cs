/*
 * Base class for request parameters, sent either as JSON via `JavaScriptSerializer` or as a query
 * string built by reflection. `IsQueryString` chooses the form; `ChatWorker.Request` sets it for
 * each call.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Web;
using System.Web.Script.Serialization;

namespace GroupOffice.Common
{
    /// <summary>
    /// 서버 요청 파라미터 공통: JSON body 또는 query string
    /// </summary>
    public class BaseReqTransObject : IDisposable
    {
        /// <summary>
        /// `ScriptIgnore` keeps this flag out of the JSON body.
        /// </summary>
        [ScriptIgnore]
        public bool IsQueryString { get; set; }

        public BaseReqTransObject()
        {
            IsQueryString = true;
        }

        public string ToJsonParam()
        {
            return new JavaScriptSerializer().Serialize(this);
        }

        public string ToQueryStringParam()
        {
            StringBuilder query = new StringBuilder();
            foreach (PropertyInfo property in GetType().GetProperties())
            {
                // Reflection does not honor `ScriptIgnore`, so the flag is skipped here by name.
                if (property.Name.Equals("IsQueryString"))
                    continue;

                object value = property.GetValue(this, null);
                if (value == null)
                    continue;

                // A string is itself enumerable, so it is wrapped as one value. Other enumerables
                // repeat the key, for example `members` ["a","b"] gives `members=a&members=b`.
                // Null properties are skipped.
                IEnumerable values = value is string ? new object[] { value } : value as IEnumerable ?? new object[] { value };
                foreach (object item in values)
                {
                    if (query.Length > 0)
                        query.Append("&");
                    query.Append(property.Name).Append("=").Append(HttpUtility.UrlEncode(item.ToString()));
                }
            }
            return query.ToString();
        }

        public virtual void Dispose()
        {
        }
    }
}
