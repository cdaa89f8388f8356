using System.Collections.Generic;
using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    /// <summary>
    /// 모바일 알림(APNS)을 받는 사용자 ID 목록
    /// </summary>
    [System.Serializable, DataContract]
    public class ApnsUsersTO : BaseTransObject
    {
        [DataMember]
        public List<string> data { get; set; }
    }
}
