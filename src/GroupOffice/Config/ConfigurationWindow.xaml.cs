/*
 * Settings dialog that loads stored preferences into a bound data context, hides options according
 * to the shared function policy and the build configuration, and writes every value back when
 * confirmed. Checkbox handlers keep dependent options consistent; for example, turning auto login
 * on forces password saving. Confirm checks the download folder, saves the settings, updates the
 * startup registration and the rendering mode, then closes. A member sync started from the dialog
 * runs through a LoginWorker. While it runs, the confirm, cancel, Esc and window-close handlers
 * refuse to close, and when it completes it raises
 * ConfigurationWindowMemberSyncTaskCompleteDelegate.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GroupOffice.Util;
using System.IO;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Login.Worker;
using GroupOffice.Properties;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Threading;

namespace GroupOffice.Config
{
    /// <summary>
    /// ConfigurationWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ConfigurationWindow : BaseWindow
    {
        /// <summary>
        /// Bound as the DataContext in the constructor; settings move between the stored
        /// configuration and the controls only through this object.
        /// </summary>
        private ConfigurationWindowDataContext mDataCtx = null;

        /// <summary>
        /// Non-null only while a member sync is running; ProcessClose uses it to block closing, and
        /// the completion handler sets it back to null.
        /// </summary>
        private LoginWorker memberSyncWorker = null;

        /// <summary>
        /// Configuration의 Complete Delegate
        /// </summary>
        public delegate void ConfigurationWindowMemberSyncTaskComplete();

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check; it is raised
        /// after a member sync completes and after the profile item dialog returns true.
        /// </summary>
        public event ConfigurationWindowMemberSyncTaskComplete ConfigurationWindowMemberSyncTaskCompleteDelegate = new ConfigurationWindowMemberSyncTaskComplete(() =>
        {

        });

        /// <summary>
        /// 기본 생성자
        /// </summary>
        public ConfigurationWindow()
        {
            InitializeComponent();

            //Title
            this.Icon = ImageUtil.IconToBitmapFram(GroupOffice.Properties.Resources.icon32);

            mDataCtx = new ConfigurationWindowDataContext();
            this.DataContext = mDataCtx;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // 윈도우 기본 인터페이스 초기화
            initializeBaseWindow();

            // 맥시마이징 버튼 비활성화
            DisableMaximizeButton();

            // 가운데 위치
            SetParentWindowCenterPosition();

            // Bound values are filled from the stored configuration here, after the base window
            // interface is initialized, rather than in the constructor.
            mDataCtx.AutoLogin = ApplicationConfigData.GetConfig().GetAutoLoginFlag();
            mDataCtx.AutoExecute = ApplicationConfigData.GetConfig().GetAutoExecuteFlag();
            mDataCtx.SavePass = ApplicationConfigData.GetConfig().GetSavePass();
            mDataCtx.AlimPopup = ApplicationConfigData.GetConfig().GetAlimPopupFlag();
            mDataCtx.AlimSound = ApplicationConfigData.GetConfig().GetAlimSoundFlag();
            mDataCtx.AlimAutoChatWindow = ApplicationConfigData.GetConfig().GetAutoChatWindowFlag();
            mDataCtx.NoteMailAutoOpen = ApplicationConfigData.GetConfig().GetNoteMailAutoOpenFlag();
            mDataCtx.MobileAlim = ApplicationConfigData.GetConfig().GetMobileAlimFlag();
            mDataCtx.DownloadPath = ApplicationConfigData.GetConfig().GetDownloadPath();
            mDataCtx.AwayUse = ApplicationConfigData.GetConfig().GetAwayUseFlag();
            mDataCtx.LockMessenger = ApplicationConfigData.GetConfig().GetLockMessengerFlag();
            mDataCtx.NoteMailWPFChromiumUse = ApplicationConfigData.GetConfig().GetNoteMailWPFChromiumUse();
            mDataCtx.HardwareAccel = ApplicationConfigData.GetConfig().IsHardwareAccel();

            // The idle time selector and the lock option are enabled only when the away feature is
            // stored as on; the away checkbox handlers keep them in step after that.
            this.AwayTime.IsEnabled = _AwayLockMessengerBox.IsEnabled = ApplicationConfigData.GetConfig().GetAwayUseFlag();
            // The stored idle minutes select a ComboBoxItem by element name, so a value of 10
            // looks up "min10"; Confirm saves the selected item's Content, so an item's text must
            // match its name suffix for the value to round-trip.
            this.AwayTime.SelectedValue = this.AwayTime.FindName("min" + ApplicationConfigData.GetConfig().GetMobileAlimIdleMin());
            FunctionPolicy();
        }

        /// <summary>
        /// Configation기능 중 budy 등록 된 정책 블라인드
        /// </summary>
        private void FunctionPolicy() {

            // When the policy allows note mail, the flag is read again; otherwise its checkbox is
            // hidden, and Confirm does not save that flag.
            if (ApplicationCommonData.data.functionPolicy.UseNoteMail)
            {
                mDataCtx.NoteMailAutoOpen = ApplicationConfigData.GetConfig().GetNoteMailAutoOpenFlag();
            }
            else { _NoteMailAutoOpenCheckBox.Visibility = Visibility.Collapsed; }

            if (BuildConfig.GetConfig().GetAutoLoginBlind())
            {
                _AutoLoginCheckBox.Visibility = Visibility.Collapsed;
            }

            if (BuildConfig.GetConfig().GetSavePasswordBlind())
            {
                _SavePassCheckBox.Visibility = Visibility.Collapsed;
            }

            if (BuildConfig.GetConfig().GetAutoExcuteBlind())
            {
                _AutoExcuteCheckBox.Visibility = Visibility.Collapsed;
            }

            // The sign-in heading is hidden only when all three sign-in options are blinded.
            if (BuildConfig.GetConfig().GetAutoLoginBlind() && BuildConfig.GetConfig().GetSavePasswordBlind() &&
                BuildConfig.GetConfig().GetAutoExcuteBlind())
            {
                _SignInSettingsTitle.Visibility = Visibility.Collapsed;
            }

            // SSO mode hides every sign-in option, the heading and the away lock option, whatever
            // the individual blind settings; it changes visibility only, so Confirm still writes
            // the underlying flags.
            if (BuildConfig.GetConfig().isSSOLoginMode())
            {
                _AutoLoginCheckBox.Visibility = Visibility.Collapsed;
                _SavePassCheckBox.Visibility = Visibility.Collapsed;
                _AutoExcuteCheckBox.Visibility = Visibility.Collapsed;
                _AwayLockMessengerBox.Visibility = Visibility.Collapsed;
                _SignInSettingsTitle.Visibility = Visibility.Collapsed;
            }
        }

        protected override void SetOnTitleLeft(ContentPresenter presenter)
        {
            SetTitleText(Properties.Resources.LAB_CONFIG, presenter);
        }

        private void _DownlaodFolderSelectButton_Click(object sender, RoutedEventArgs e)
        {
            System.Windows.Forms.FolderBrowserDialog folderDlg = new System.Windows.Forms.FolderBrowserDialog();

            System.Windows.Forms.DialogResult result = folderDlg.ShowDialog();

            // The chosen path replaces the bound value only when the dialog returns OK; it is not
            // checked for existence until Confirm.
            if (result == System.Windows.Forms.DialogResult.OK)
            {
                mDataCtx.DownloadPath = folderDlg.SelectedPath;
            }
        }

        private void _ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // A missing download folder stops the save before anything is written, so this click
            // persists no setting.
            if (!Directory.Exists(mDataCtx.DownloadPath))
            {
                GOMsgBox.Show(GroupOffice.Properties.Resources.ALERT_DOWNLOADPATH_CHECK, this);
                return;
            }
            // The note mail flag is saved only when the policy shows its checkbox.
            if (ApplicationCommonData.data.functionPolicy.UseNoteMail)
            {
                ApplicationConfigData.GetConfig().SetNoteMailAutoOpenFlag(mDataCtx.NoteMailAutoOpen);
            }
            ApplicationConfigData.GetConfig().SetMobileAlimIdleMin(((ComboBoxItem)this.AwayTime.SelectedValue).Content.ToString());
            ApplicationConfigData.GetConfig().SetAutoLoginFlag(mDataCtx.AutoLogin);
            ApplicationConfigData.GetConfig().SetAutoExecuteFlag(mDataCtx.AutoExecute);
            // The startup registration follows the auto-execute choice on every confirm, and is
            // added or removed even when the value did not change.
            if (mDataCtx.AutoExecute)
            {
                ControlUtil.AddStartUpRegist();
            }
            else
            {
                ControlUtil.RemoveStartUpRegist();
            }
            ApplicationConfigData.GetConfig().SetSavePass(mDataCtx.SavePass);
            ApplicationConfigData.GetConfig().SetAlimPopupFlag(mDataCtx.AlimPopup);
            ApplicationConfigData.GetConfig().SetAlimSoundFlag(mDataCtx.AlimSound);
            ApplicationConfigData.GetConfig().SetAlimAutoChatWindowFlag(mDataCtx.AlimAutoChatWindow);
            ApplicationConfigData.GetConfig().SetMobileAlimFlag(mDataCtx.MobileAlim);
            ApplicationConfigData.GetConfig().SetAwayUseFlag(mDataCtx.AwayUse);
            ApplicationConfigData.GetConfig().SetLockMessengerFlag(mDataCtx.LockMessenger);
            ApplicationConfigData.GetConfig().SetNoteMailWPFChromiumUse(mDataCtx.NoteMailWPFChromiumUse);
            ApplicationConfigData.GetConfig().SetDownloadPath(mDataCtx.DownloadPath);
            ApplicationConfigData.GetConfig().SetHardwareAccel(mDataCtx.HardwareAccel);
            // Applies the hardware acceleration choice to the running process at once;
            // ProcessRenderMode is process-wide, so SoftwareOnly affects every window.
            RenderOptions.ProcessRenderMode = mDataCtx.HardwareAccel ? RenderMode.Default : RenderMode.SoftwareOnly;
            // The settings are already saved here; if a member sync is running, the dialog only
            // shows a message and stays open.
            if (ProcessClose())
            {
                base.Close();
            }
        }

        private void _CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Cancel writes nothing, but it still cannot close the window while a sync is running.
            if (ProcessClose())
            {
                base.Close();
            }
        }

        private void _AwayCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            this.AwayTime.IsEnabled = _AwayLockMessengerBox.IsEnabled = true;
        }

        private void _AwayCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            this.AwayTime.IsEnabled = _AwayLockMessengerBox.IsEnabled = false;
        }

        /// <summary>
        /// Paired with the auto login handler below: unchecking save-password turns auto login off,
        /// so these handlers never leave auto login on without a saved password.
        /// </summary>
        private void _SavePassCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            mDataCtx.AutoLogin = false;
        }

        /// <summary>
        /// Checking auto login forces save-password on, the reverse of the rule above.
        /// </summary>
        private void _AutoLoginCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            mDataCtx.SavePass = true;
        }
        /// <summary>
        /// 채팅창 자동 표시 이벤트
        /// </summary>
        /// <param name="sender">이벤트트리거</param>
        /// <param name="e">프로퍼티 변경 이벤트</param>
        private void _AlimAutoChatWindowCheckBox_Checked(object sender, RoutedEventArgs e)
        {
            mDataCtx.AlimAutoChatWindow = true;
        }
        /// <summary>
        /// 채팅창 자동 표시 해제 이벤트
        /// </summary>
        /// <param name="sender">이벤트트리거</param>
        /// <param name="e">프로퍼티 변경 이벤트</param>
        private void _AlimAutoChatWindowCheckBox_Unchecked(object sender, RoutedEventArgs e)
        {
            mDataCtx.AlimAutoChatWindow = false;
        }

        /// <summary>
        /// 윈도우 닫기 이벤트
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void EscCloseEvent(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Esc follows the same close rule as the buttons.
            if (ProcessClose())
            {
                base.Close();
            }
        }

        /// <summary>
        /// 화면 닫기 전 처리
        /// </summary>
        /// <returns></returns>
        private bool ProcessClose()
        {
            // Blocks closing from the sync click until the completion handler clears
            // memberSyncWorker.
            if(memberSyncWorker != null)
            {
                GOMsgBox.Show(GroupOffice.Properties.Resources.LAB_LOGIN_SYNC, this);
                return false;
            }

            return true;
        }

        /// <summary>
        /// 윈도우 Closing
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected override void WindowCloseClick(object sender,System.Windows.RoutedEventArgs e)
        {
            // The base close handling runs only when closing is allowed.
            if (ProcessClose())
            {
                base.WindowCloseClick(sender, e);
            }
        }

        /// <summary>
        /// 회원 시스템 연동 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _MemberSyncButton_Click(object sender, System.Windows.RoutedEventArgs e)
        {
            // The loading layer and the disabled button stay until the worker reports completion;
            // the handler restores them through Dispatcher.Invoke so that the update also works
            // when completion arrives off the UI thread.
            _LoadingLayer.Visibility = Visibility.Visible;
            var syncButton = (Button)sender; 
            syncButton.IsEnabled = false;
            syncButton.Content = GroupOffice.Properties.Resources.LAB_LOGIN_SYNC;

            memberSyncWorker = new LoginWorker();
            // On completion, the external delegate is raised first, then the UI update runs
            // synchronously through Invoke, and only after that is memberSyncWorker cleared, so
            // closing stays blocked until the button has been restored.
            memberSyncWorker.CommandComplete += (CommandResultTO obj) =>
            {
                ConfigurationWindowMemberSyncTaskCompleteDelegate();
                this.Dispatcher.Invoke(DispatcherPriority.Normal, new Action(() =>
                {
                    ((Button)this.FindName("_MemberSyncButton")).IsEnabled = true;
                    ((Button)this.FindName("_MemberSyncButton")).Content = GroupOffice.Properties.Resources.LAB_SYNC;
                    // A success code only hides the loading layer; any other code shows the result
                    // in a message box before hiding it.
                    if (obj.code.Equals(GOExCode.SUCCESS))
                    {
                        _LoadingLayer.Visibility = Visibility.Collapsed;
                    }
                    else {
                        GOMsgBox.Show(obj, null);
                        _LoadingLayer.Visibility = Visibility.Collapsed;
                    }
                }));
                memberSyncWorker = null;
            };

            // The completion handler is attached above, before this call, so it is in place
            // however quickly the sync finishes.
            memberSyncWorker.MemberSyncCommand();
        }
        /// <summary>
        /// user profile list visible setting
        /// </summary>
        private void ProfileVisibleItemConfigButton_Click(object sender, RoutedEventArgs e)
        {
            ProfileVisibleConfigWindow w = new ProfileVisibleConfigWindow();
            // Only a true dialog result raises the member sync delegate; false does nothing.
            if (w.ShowDialog().Value)
            {
                ConfigurationWindowMemberSyncTaskCompleteDelegate();
            }
        }
    }
}
