using System.Runtime.Serialization;
using GroupOffice.Common;

namespace GroupOffice.Chat.TransObject
{
    /// <summary>
    /// 파일 다운로드 결과 (실패면 서버의 code, message)
    /// </summary>
    [System.Serializable, DataContract]
    public class DownloadFileTO : BaseTransObject
    {
    }
}
