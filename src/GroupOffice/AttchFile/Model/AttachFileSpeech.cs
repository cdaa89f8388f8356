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
        private bool? focusState;

        public ChatType chatType { get; set; }
        public string chatSeq { get; set; }
        public string chatUserSeq { get; set; }
        public AttachFileFileEntity uploadFile { get; set; }

        /// <summary>
        /// 올린 시간 (서버 시간 문자열)
        /// </summary>
        public string photoDate { get; set; }

        public bool IsSelected
        {
            get { return isSelected; }
            set { isSelected = value; OnPropertyChanged("IsSelected"); OnPropertyChanged("photoCheckUri"); }
        }

        /// <summary>
        /// 선택 표시 이미지 (res: Properties.Resources)
        /// </summary>
        public string photoCheckUri
        {
            get { return isSelected ? "res:bt_check_on" : "res:bt_check_off"; }
        }

        /// <summary>
        /// null = 이미지, false = "더 보기" 항목, true = 강조 (받는 중)
        /// </summary>
        public bool? FocusState
        {
            get { return focusState; }
            set { focusState = value; OnPropertyChanged("FocusState"); }
        }
    }
}
