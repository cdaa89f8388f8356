using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Config;
using GroupOffice.Member.Worker;

namespace GroupOffice.Member
{
    /// <summary>
    /// 사용자 한 명의 프로필 (노출 설정에 따라 보이는 항목만).
    /// BaseWindow.ShowActiveSingleWindow(typeof(IndividualProfileWindow), userId, new string[] { userId }) 로 연다
    /// </summary>
    public partial class IndividualProfileWindow : BaseWindow
    {
        public IndividualProfileWindow()
        {
            InitializeComponent();
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            DisableMaximizeButton();
        }

        protected override void SetOnTitleLeft(ContentPresenter presenter)
        {
            SetTitleText(Properties.Resources.LAB_PROFILE, presenter);
        }

        /// <summary>
        /// arg: string[] { userId }
        /// </summary>
        protected override void OnBaseWindowParams(object arg)
        {
            string[] data = arg as string[];
            if (data == null || data.Length == 0)
            {
                return;
            }
            UserProfileWorker worker = new UserProfileWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                Dispatcher.Invoke(() =>
                {
                    if (GOExCode.SUCCESS.Equals(result.code))
                    {
                        DataContext = result.obj;
                    }
                    else
                    {
                        GOMsgBox.Show(result, this);
                    }
                });
            };
            worker.GetUserProfileCommand(data[0]);
        }

        protected override void EscCloseEvent(object sender, KeyEventArgs e)
        {
            Close();
        }
    }
}
