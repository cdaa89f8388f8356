using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Login.TransObject
{
    /// <summary>
    /// 세션 확인 (URL_ALIVE) 응답
    /// </summary>
    [System.Serializable, DataContract]
    public class AliveTO : BaseTransObject
    {
    }
}
