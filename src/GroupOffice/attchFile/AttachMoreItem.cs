using GroupOffice.AttchFile.Model;

namespace GroupOffice.attchFile
{
    /// <summary>
    /// 첨부 목록 끝의 "더 보기" 항목 (FocusState = false). AttachFileSpeech 와 타입이 달라 목록 개수, 선택에서 빠진다
    /// </summary>
    public class AttachMoreItem : AttachFileSpeech
    {
        public AttachMoreItem()
        {
            FocusState = false;
        }
    }
}
