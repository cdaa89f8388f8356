/*
 * Holds the settings window's values for data binding. Each setter stores its value and raises
 * OnPropertyChanged with the property's own name, so bound controls refresh. The event fires even
 * when the new value equals the old one.
 */
using GroupOffice.Common;

namespace GroupOffice.Config
{
    /// <summary>
    /// 환경설정 창 (ConfigurationWindow) 의 설정값. 창이 ApplicationConfigData 에서 읽고, 확인을 누르면 저장한다
    /// </summary>
    public class ConfigurationWindowDataContext : DataContextBase
    {
        /// <summary>
        /// Fields start as false, and downloadPath as null, until the window copies the saved
        /// settings in.
        /// </summary>
        private bool autoLogin;
        private bool autoExecute;
        private bool savePass;
        private bool alimPopup;
        private bool alimSound;
        private bool alimAutoChatWindow;
        private bool noteMailAutoOpen;
        private bool mobileAlim;
        /// <summary>
        /// Stays null until assigned, so bound controls and savers see null rather than an empty
        /// path.
        /// </summary>
        private string downloadPath;
        private bool awayUse;
        private bool lockMessenger;
        private bool noteMailWPFChromiumUse;
        private bool hardwareAccel;

        /// <summary>
        /// 자동 로그인
        /// </summary>
        public bool AutoLogin
        {
            get { return autoLogin; }
            set
            {
                autoLogin = value;
                // The string passed must match the property name exactly, since WPF binding
                // matches change notices by name. Renaming a property without updating its string
                // leaves the view stale, and the same holds for every setter here.
                OnPropertyChanged("AutoLogin");
            }
        }

        /// <summary>
        /// 윈도우 시작 시 자동 실행
        /// </summary>
        public bool AutoExecute
        {
            get { return autoExecute; }
            set
            {
                autoExecute = value;
                OnPropertyChanged("AutoExecute");
            }
        }

        /// <summary>
        /// 비밀번호 저장
        /// </summary>
        public bool SavePass
        {
            get { return savePass; }
            set
            {
                savePass = value;
                OnPropertyChanged("SavePass");
            }
        }

        /// <summary>
        /// 알림 팝업
        /// </summary>
        public bool AlimPopup
        {
            get { return alimPopup; }
            set
            {
                alimPopup = value;
                OnPropertyChanged("AlimPopup");
            }
        }

        /// <summary>
        /// 알림 소리
        /// </summary>
        public bool AlimSound
        {
            get { return alimSound; }
            set
            {
                alimSound = value;
                OnPropertyChanged("AlimSound");
            }
        }

        /// <summary>
        /// 대화 수신 시 대화창 자동 열기
        /// </summary>
        public bool AlimAutoChatWindow
        {
            get { return alimAutoChatWindow; }
            set
            {
                alimAutoChatWindow = value;
                OnPropertyChanged("AlimAutoChatWindow");
            }
        }

        /// <summary>
        /// 쪽지 자동 열기
        /// </summary>
        public bool NoteMailAutoOpen
        {
            get { return noteMailAutoOpen; }
            set
            {
                noteMailAutoOpen = value;
                OnPropertyChanged("NoteMailAutoOpen");
            }
        }

        /// <summary>
        /// 모바일 알림
        /// </summary>
        public bool MobileAlim
        {
            get { return mobileAlim; }
            set
            {
                mobileAlim = value;
                OnPropertyChanged("MobileAlim");
            }
        }

        /// <summary>
        /// 다운로드 폴더
        /// </summary>
        public string DownloadPath
        {
            get { return downloadPath; }
            set
            {
                // Any string is accepted here, including an empty one or a folder that does not
                // exist; nothing in this class checks the path.
                downloadPath = value;
                OnPropertyChanged("DownloadPath");
            }
        }

        /// <summary>
        /// 자리비움 사용
        /// </summary>
        public bool AwayUse
        {
            get { return awayUse; }
            set
            {
                awayUse = value;
                OnPropertyChanged("AwayUse");
            }
        }

        /// <summary>
        /// 자리비움 시 메신저 잠금
        /// </summary>
        public bool LockMessenger
        {
            get { return lockMessenger; }
            set
            {
                lockMessenger = value;
                OnPropertyChanged("LockMessenger");
            }
        }

        /// <summary>
        /// 쪽지를 WPF Chromium 으로 보기
        /// </summary>
        public bool NoteMailWPFChromiumUse
        {
            get { return noteMailWPFChromiumUse; }
            set
            {
                noteMailWPFChromiumUse = value;
                OnPropertyChanged("NoteMailWPFChromiumUse");
            }
        }

        /// <summary>
        /// 하드웨어 가속
        /// </summary>
        public bool HardwareAccel
        {
            get { return hardwareAccel; }
            set
            {
                hardwareAccel = value;
                OnPropertyChanged("HardwareAccel");
            }
        }
    }
}
