using GroupOffice.Common;
using GroupOffice.Define;

namespace GroupOffice.AttchFile.Model
{
    /// <summary>
    /// 함께 보기 (이미지/파일 목록) 의 한 항목
    /// </summary>
    public class AttachFileSpeech : DataContextBase
    {
        private bool isSelected;

        public ChatType chatType { get; set; }
        public string chatSeq { get; set; }
        public string chatUserSeq { get; set; }
        public AttachFileFileEntity uploadFile { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); }
        }
    }
}
