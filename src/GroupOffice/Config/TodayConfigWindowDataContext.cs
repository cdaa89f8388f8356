/*
 * Holds the values edited in the today-work settings window as bindable properties. Each setter
 * stores the value and then raises a change notification with the property's own name through the
 * base class, so bound controls refresh. The setters do no comparison, so assigning the same value
 * still notifies. The three mail filters are enum values, while the auto-refresh period is kept as
 * text.
 */
using GroupOffice.Common;
using GroupOffice.Config.Today;

namespace GroupOffice.Config
{
    /// <summary>
    /// 오늘업무 설정 창의 설정값 (라디오 버튼은 TodayMailBoxRadioCheckedConverter 로 바인딩)
    /// </summary>
    public class TodayConfigWindowDataContext : DataContextBase
    {
        /// <summary>
        /// Backing fields that only the matching property setters write, so every change passes
        /// through OnPropertyChanged.
        /// </summary>
        private TodayMailBox mailBox;
        private TodayMailTerm mailTerm;
        private TodayMailIsRead mailIsRead;
        private bool autoRefresh;
        /// <summary>
        /// No parsing or range check happens here, so an empty or non-numeric period is stored as
        /// is.
        /// </summary>
        private string autoRefreshPeriod;

        /// <summary>
        /// 메일함
        /// </summary>
        public TodayMailBox MailBox
        {
            get { return mailBox; }
            set
            {
                mailBox = value;
                OnPropertyChanged("MailBox");
            }
        }

        /// <summary>
        /// 기간
        /// </summary>
        public TodayMailTerm MailTerm
        {
            get { return mailTerm; }
            set
            {
                mailTerm = value;
                OnPropertyChanged("MailTerm");
            }
        }

        /// <summary>
        /// 읽음 여부
        /// </summary>
        public TodayMailIsRead MailIsRead
        {
            get { return mailIsRead; }
            set
            {
                mailIsRead = value;
                OnPropertyChanged("MailIsRead");
            }
        }

        /// <summary>
        /// 자동갱신
        /// </summary>
        public bool AutoRefresh
        {
            get { return autoRefresh; }
            set
            {
                autoRefresh = value;
                OnPropertyChanged("AutoRefresh");
            }
        }

        /// <summary>
        /// 자동갱신 주기 (분)
        /// </summary>
        public string AutoRefreshPeriod
        {
            get { return autoRefreshPeriod; }
            set
            {
                autoRefreshPeriod = value;
                OnPropertyChanged("AutoRefreshPeriod");
            }
        }
    }
}
