/*
 * Drives the login screen. LoadConfig fills the fields from saved settings; Login checks the
 * input, stores the host and flags, and starts a LoginWorker, while SSO mode skips the fields.
 * Every worker comes from NewLoginWorker, which locks the inputs and hides the OTP and certificate
 * panels. Each result lands in LoginWorker_CommandComplete, which moves to the main page or opens
 * the OTP or certificate step, whose buttons start another worker. Only the first Loaded event may
 * log in automatically; LogoutEvent and ReloginEvent reset the screen, and only ReloginEvent logs
 * in again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Login.TransObject;
using GroupOffice.Login.Worker;
using GroupOffice.Util;

namespace GroupOffice.Main
{
    /// <summary>
    /// 로그인 화면: 서버, ID, 비밀번호, 비밀번호 저장, 자동 로그인 (설정값), OTP / 인증서 단계, SSO 로그인
    /// </summary>
    public partial class LoginPage : Page
    {
        /// <summary>
        /// Owner window; LoginSuccess calls its ShowMainPage.
        /// </summary>
        private MainWindow parent;
        // OTP 단계에서 다시 쓰는 로그인 요청 (ID)
        private LoginReqTO mLoginReqTO;
        // 자동 로그인은 처음 화면이 뜰 때 한 번
        private bool isFirstLoaded = true;

        public LoginPage(MainWindow mw)
        {
            InitializeComponent();
            parent = mw;
            LoadConfig();
        }

        /// <summary>
        /// 사용자 로그아웃, 서버 초기화: 설정값으로 화면을 다시 채운다 (자동 로그인 하지 않음)
        /// </summary>
        public void LogoutEvent()
        {
            // Cleared so a later Loaded event does not start an automatic login.
            isFirstLoaded = false;
            LoadConfig();
            _StatusText.Text = string.Empty;
        }

        /// <summary>
        /// 프로그램이 로그아웃 시킴: 비밀번호 (저장했거나 실행 중에 둔 것) 가 있으면 다시 로그인
        /// </summary>
        public void ReloginEvent()
        {
            isFirstLoaded = false;
            LoadConfig();
            // Unlike LoadConfig, the save-password flag is not checked here: whatever GetPassword
            // returns is used, or an empty string for null.
            _PasswordBox.Password = ApplicationConfigData.GetConfig().GetPassword() ?? string.Empty;
            // In SSO mode Login ignores the password, so relogin goes ahead without one.
            if (BuildConfig.GetConfig().isSSOLoginMode() || _PasswordBox.SecurePassword.Length > 0)
            {
                Login();
            }
        }

        private void LoadConfig()
        {
            ApplicationConfigData config = ApplicationConfigData.GetConfig();
            _HostTextBox.Text = config.GetHost();
            _IdTextBox.Text = config.GetUserID();
            _SavePassCheckBox.IsChecked = config.GetSavePass();
            _AutoLoginCheckBox.IsChecked = config.GetAutoLoginFlag();
            // Filled only when saving is on and a password exists; otherwise the box is cleared.
            _PasswordBox.Password = config.GetSavePass() && config.GetPassword() != null ? config.GetPassword() : string.Empty;
            // Hides any OTP or certificate step left from an earlier attempt.
            _OtpPanel.Visibility = Visibility.Collapsed;
            _CertPanel.Visibility = Visibility.Collapsed;
            SetInputEnabled(true);
        }

        private void Page_Loaded(object sender, RoutedEventArgs e)
        {
            // Loaded fires again each time the page is shown; only the first time may log in on
            // its own.
            if (!isFirstLoaded)
            {
                return;
            }
            isFirstLoaded = false;

            // Auto login needs SSO mode, or the auto-login setting plus a password already in the
            // box, which LoadConfig puts there only when saving is on.
            if (BuildConfig.GetConfig().isSSOLoginMode()
                || (ApplicationConfigData.GetConfig().GetAutoLoginFlag() && _PasswordBox.SecurePassword.Length > 0))
            {
                Login();
            }
        }

        private void Login()
        {
            if (BuildConfig.GetConfig().isSSOLoginMode())
            {
                NewLoginWorker().ssoLoginCommand();
                return;
            }

            // Host and ID are checked after trimming; the password is checked by length only, so
            // spaces count.
            if (StringUtil.isEmpty(_HostTextBox.Text.Trim()) || StringUtil.isEmpty(_IdTextBox.Text.Trim()) || _PasswordBox.SecurePassword.Length == 0)
            {
                _StatusText.Text = "Enter the server, ID and password.";
                return;
            }

            // Settings are written before the request, so they persist even when the login fails.
            SetHost(_HostTextBox.Text.Trim());
            ApplicationConfigData.GetConfig().SetSavePass(_SavePassCheckBox.IsChecked == true);
            ApplicationConfigData.GetConfig().SetAutoLoginFlag(_AutoLoginCheckBox.IsChecked == true);

            // Kept for the OTP step, which sends it again; the password goes to the worker
            // separately as a SecureString, not in this object.
            mLoginReqTO = new LoginReqTO() { username = _IdTextBox.Text.Trim() };
            NewLoginWorker().loginCommand(mLoginReqTO, _PasswordBox.SecurePassword);
        }

        // 입력한 서버 ("host:port") 를 그대로 설정의 서버와 WasHost 로: 다시 시작해도 같은 서버, 재로그인과 회사 전환도 같은 꼴을 비교한다
        private void SetHost(string text)
        {
            string host = StringUtil.getRemoveProtocalFromUrl(text);
            ApplicationConfigData.GetConfig().SetHost(host);
            ApplicationCommonData.data.WasHost = host;
        }

        private LoginWorker NewLoginWorker()
        {
            // The login button stays disabled until the result arrives, so the same fields cannot
            // start a second request meanwhile.
            SetInputEnabled(false);
            _OtpPanel.Visibility = Visibility.Collapsed;
            _CertPanel.Visibility = Visibility.Collapsed;

            LoginWorker worker = new LoginWorker();
            // Progress reported by the worker is shown as text in the status line.
            worker.CommandStatus += status => _StatusText.Text = Convert.ToString(status);
            worker.CommandComplete += LoginWorker_CommandComplete;
            return worker;
        }

        private void LoginWorker_CommandComplete(CommandResultTO result)
        {
            Logger.writeInfo("LoginPage/LoginWorker_CommandComplete code=" + result.code);
            // Inputs are enabled again on every result, success or failure.
            SetInputEnabled(true);

            if (GOExCode.SUCCESS.Equals(result.code))
            {
                LoginSuccess();
            }
            else if (GOExCode.ERR_C_OTP.Equals(result.code) || GOExCode.ERR_C_OTP_FAIL.Equals(result.code))
            {
                // A first OTP request gets a fixed prompt; a failed OTP shows the server's
                // message.
                _StatusText.Text = GOExCode.ERR_C_OTP.Equals(result.code) ? "Enter the OTP number." : result.message;
                _OtpTextBox.Text = string.Empty;
                _OtpPanel.Visibility = Visibility.Visible;
                _OtpTextBox.Focus();
            }
            else if (GOExCode.ERR_C_CERT.Equals(result.code))
            {
                _StatusText.Text = "Enter your certificate.";
                _CertPanel.Visibility = Visibility.Visible;
                _CertSnTextBox.Focus();
            }
            else
            {
                // Falls back to the error code when the message is empty.
                _StatusText.Text = StringUtil.isEmpty(result.message) ? result.code : result.message;
            }
        }

        // 로그인 ID, 회사와 비밀번호 (세션 만료 시 재로그인용) 를 설정에 두고 메인 화면으로.
        // 비밀번호 저장이 아니면 비밀번호는 실행 중에만 둔다.
        private void LoginSuccess()
        {
            _StatusText.Text = string.Empty;
            // In SSO mode Login never sets mLoginReqTO, so nothing is saved.
            if (!BuildConfig.GetConfig().isSSOLoginMode())
            {
                ApplicationConfigData.GetConfig().SetUserID(mLoginReqTO.username);
                ApplicationConfigData.GetConfig().SetCompanyId(ApplicationCommonData.data.CurruntCompany.CompanyId);
                ApplicationConfigData.GetConfig().SetPassword(_PasswordBox.Password, _SavePassCheckBox.IsChecked == true);
            }
            parent.ShowMainPage();
        }

        private void SetInputEnabled(bool enabled)
        {
            _HostTextBox.IsEnabled = enabled;
            _IdTextBox.IsEnabled = enabled;
            _PasswordBox.IsEnabled = enabled;
            _LoginButton.IsEnabled = enabled;
        }

        private void _LoginButton_Click(object sender, RoutedEventArgs e)
        {
            Login();
        }

        private void _PasswordBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                Login();
            }
        }

        private void _OtpButton_Click(object sender, RoutedEventArgs e)
        {
            // Sends the OTP together with the earlier login request carrying the ID; the password
            // box is not read again.
            NewLoginWorker().otpLoginCommand(new OTPLoginReqTO() { otp = _OtpTextBox.Text.Trim() }, mLoginReqTO);
        }

        private void _OtpTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Enter)
            {
                // Enter in the OTP box acts like the OTP button.
                _OtpButton_Click(sender, e);
            }
        }

        private void _CertButton_Click(object sender, RoutedEventArgs e)
        {
            // Both certificate fields are trimmed and sent through a new worker, which hides the
            // OTP and certificate panels again until the result arrives.
            NewLoginWorker().CheckCertCommand(new CheckCertReqTO() { sn = _CertSnTextBox.Text.Trim(), dn = _CertDnTextBox.Text.Trim() });
        }
    }
}
