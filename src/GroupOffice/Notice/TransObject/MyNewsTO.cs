using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Notice.TransObject
{
    /// <summary>
    /// 내 소식 (URL_MY_NEWS) 응답
    /// </summary>
    [System.Serializable, DataContract]
    public class MyNewsTO : BaseTransObject
    {
    }
}
