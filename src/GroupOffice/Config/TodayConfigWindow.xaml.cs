/*
 * Edits the Today view's mail and refresh settings. The constructor copies five values from
 * ApplicationConfigData into the data context and only then binds it. Confirm writes the same five
 * values back and closes the window. Cancel and Esc close it without writing, and no path sets
 * DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;

namespace GroupOffice.Config
{
    /// <summary>
    /// 오늘업무 설정 (메일함, 기간, 읽음 여부, 자동갱신과 주기). 확인하면 ApplicationConfigData 에 저장
    /// </summary>
    public partial class TodayConfigWindow : BaseWindow
    {
        /// <summary>
        /// Holds the edited values; controls change it through bindings, and the saved settings
        /// stay untouched until Confirm.
        /// </summary>
        private TodayConfigWindowDataContext mDataCtx = new TodayConfigWindowDataContext();

        public TodayConfigWindow()
        {
            InitializeComponent();

            // 바인딩 전에 값을 채운다 (변환기는 null 값을 받지 않는다)
            mDataCtx.MailBox = ApplicationConfigData.GetConfig().GetTodayMailBox();
            mDataCtx.MailTerm = ApplicationConfigData.GetConfig().GetTodayMailTerm();
            mDataCtx.MailIsRead = ApplicationConfigData.GetConfig().GetTodayMailIsRead();
            mDataCtx.AutoRefresh = ApplicationConfigData.GetConfig().GetTodayAutoRefreshFlag();
            mDataCtx.AutoRefreshPeriod = ApplicationConfigData.GetConfig().GetTodayAutoRefreshPeriod();
            DataContext = mDataCtx;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            DisableMaximizeButton();
            SetParentWindowCenterPosition();
        }

        protected override void SetOnTitleLeft(ContentPresenter presenter)
        {
            SetTitleText(Properties.Resources.TODAY_CONFIG, presenter);
        }

        private void _ConfirmButton_Click(object sender, RoutedEventArgs e)
        {
            // Each value is written through its own setter, in the same set that the constructor
            // read.
            ApplicationConfigData.GetConfig().SetTodayMailBox(mDataCtx.MailBox);
            ApplicationConfigData.GetConfig().SetTodayMailTerm(mDataCtx.MailTerm);
            ApplicationConfigData.GetConfig().SetTodayMailIsRead(mDataCtx.MailIsRead);
            ApplicationConfigData.GetConfig().SetTodayAutoRefreshFlag(mDataCtx.AutoRefresh);
            ApplicationConfigData.GetConfig().SetTodayAutoRefreshPeriod(mDataCtx.AutoRefreshPeriod);
            Close();
        }

        private void _CancelButton_Click(object sender, RoutedEventArgs e)
        {
            // Closing drops mDataCtx, so edits made in the window are discarded.
            Close();
        }

        protected override void EscCloseEvent(object sender, KeyEventArgs e)
        {
            Close();
        }
    }
}
