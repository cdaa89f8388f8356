using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    /// <summary>
    /// 메신저 버전 확인 (URL_VERSION) 응답
    /// </summary>
    [System.Serializable, DataContract]
    public class VersionTO : BaseTransObject
    {
        [DataMember]
        public VersionData data { get; set; }
    }

    [System.Serializable, DataContract]
    public class VersionData
    {
        [DataMember]
        public string version { get; set; }

        /// <summary>
        /// "urgent" 이면 꼭 업데이트
        /// </summary>
        [DataMember]
        public string importance { get; set; }
    }
}
