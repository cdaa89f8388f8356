/*
 * Base class for server JSON responses: `code`, `name` and `message`, with
 * `DataContractJsonSerializer` helpers that read a string or a stream into any `DataContract`
 * type.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Text;

namespace GroupOffice.Common
{
    /// <summary>
    /// 서버 응답 (JSON) 공통: code, name, message
    /// </summary>
    [Serializable, DataContract]
    public class BaseTransObject
    {
        [DataMember]
        public string code { get; set; }

        [DataMember]
        public string name { get; set; }

        [DataMember]
        public string message { get; set; }

        public static T DeserializeJson<T>(string json)
        {
            // Encodes the string as UTF-8 bytes and reads it through the stream overload.
            using (MemoryStream stream = new MemoryStream(Encoding.UTF8.GetBytes(json)))
            {
                return DeserializeJson<T>(stream);
            }
        }

        /// <summary>
        /// 응답 stream 을 읽고 닫는다 (연결을 돌려준다)
        /// </summary>
        public static T DeserializeJson<T>(Stream stream)
        {
            // The `using` disposes the caller's stream once reading ends, whether it succeeds or
            // throws.
            using (stream)
            {
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(T));
                return (T)serializer.ReadObject(stream);
            }
        }

        public override string ToString()
        {
            return "code=" + code + ", name=" + name + ", message=" + message;
        }
    }
}
