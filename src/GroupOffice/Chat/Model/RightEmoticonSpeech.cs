namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 내가 보낸 이모티콘 (message 가 이모티콘 이름)
    /// </summary>
    public class RightEmoticonSpeech : RightTextSpeech
    {
    }
}
