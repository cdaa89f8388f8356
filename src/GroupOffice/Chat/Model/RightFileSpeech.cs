namespace GroupOffice.Chat.Model
{
    /// <summary>
    /// 내가 보낸 파일 (uploadFile)
    /// </summary>
    public class RightFileSpeech : RightTextSpeech
    {
    }
}
