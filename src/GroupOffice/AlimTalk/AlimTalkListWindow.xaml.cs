/*
 * Lists sent notices a page at a time, shows the selected notice's detail, deletes a notice, and
 * opens a window to write a new one. Every server call goes through a new AlimTalkWorker, and its
 * CommandComplete handler updates the window. talkItems is bound to the list once in the
 * constructor, so adding to or clearing it is what changes the rows shown. nextPage is shared by
 * loading and reloading: it advances only after a successful page, and Reload sets it back to 0
 * after clearing the list and the detail.
 */
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using GroupOffice.AlimTalk.TransObject;
using GroupOffice.AlimTalk.Worker;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Config;

namespace GroupOffice.AlimTalk
{
    /// <summary>
    /// 보낸 공지 목록: 한 페이지씩 ("더 보기"), 고르면 상세 (받은 사람), 삭제, 새 공지 쓰기.
    /// 메인 창이 BaseWindow.ShowActiveSingleWindow(typeof(AlimTalkListWindow), null, null) 로 연다
    /// </summary>
    public partial class AlimTalkListWindow : BaseWindow
    {
        /// <summary>
        /// Sent with nextPage on every list request as the number of notices per page.
        /// </summary>
        private const int PAGE_SIZE = 20;

        private readonly ObservableCollection<AlimTalkData> talkItems = new ObservableCollection<AlimTalkData>();
        /// <summary>
        /// Index of the next page to request. It starts at 0 and is incremented only in a
        /// successful list callback.
        /// </summary>
        private int nextPage;

        public AlimTalkListWindow()
        {
            InitializeComponent();
            // Bound once here, so later Clear and Add calls on talkItems update the list without
            // rebinding.
            _TalkList.ItemsSource = talkItems;
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            initializeBaseWindow();
            // The first page is requested only after the base window is set up.
            LoadNextPage();
        }

        protected override void SetOnTitleCenter(ContentPresenter presenter)
        {
            SetTitleText(Properties.Resources.LAB_ALIM, presenter);
        }

        private void Reload()
        {
            // Order matters: the old rows and the detail are removed and paging restarts at 0
            // before the first page is requested again, so a reload never appends to stale rows.
            talkItems.Clear();
            _DetailPanel.DataContext = null;
            nextPage = 0;
            LoadNextPage();
        }

        private void LoadNextPage()
        {
            // The More button stays disabled until the callback runs, whatever the result, so
            // quick repeated clicks cannot request the same nextPage twice.
            _MoreButton.IsEnabled = false;
            AlimTalkWorker worker = new AlimTalkWorker();
            worker.CommandComplete += result =>
            {
                _MoreButton.IsEnabled = true;
                // On failure talkItems and nextPage stay unchanged, so pressing More again asks
                // for the same page.
                if (!GOExCode.SUCCESS.Equals(result.code))
                {
                    GOMsgBox.Show(result, this);
                    return;
                }
                AlimTalkListTO list = (AlimTalkListTO)result.obj;
                foreach (AlimTalkData talk in list.data)
                {
                    talkItems.Add(talk);
                }
                nextPage++;
                // The button is hidden when the server marks this page as the last one; otherwise
                // it stays visible for the next page.
                _MoreButton.Visibility = PageData.LASTPAGE_TRUE.Equals(list.page.lastPage) ? Visibility.Collapsed : Visibility.Visible;
            };
            worker.GetTalkListCommand(nextPage, PAGE_SIZE);
        }

        private void More_Click(object sender, RoutedEventArgs e)
        {
            LoadNextPage();
        }

        private void TalkList_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            AlimTalkData talk = _TalkList.SelectedItem as AlimTalkData;
            // The detail is cleared at once so the previous notice's receivers are not shown while
            // the new detail loads. With no selection, for example after Reload clears the list,
            // nothing is requested.
            _DetailPanel.DataContext = null;
            if (talk == null)
                return;

            AlimTalkWorker worker = new AlimTalkWorker();
            worker.CommandComplete += result =>
            {
                // 그 사이에 다른 공지를 골랐으면 늦게 온 상세는 버린다
                if (talk != _TalkList.SelectedItem)
                    return;
                if (!GOExCode.SUCCESS.Equals(result.code))
                {
                    GOMsgBox.Show(result, this);
                    return;
                }
                _DetailPanel.DataContext = ((AlimTalkDetailTO)result.obj).data;
            };
            worker.GetTalkDetailCommand(talk.messageId, talk.senderSeq);
        }

        private void Remove_Click(object sender, RoutedEventArgs e)
        {
            AlimTalkData talk = _TalkList.SelectedItem as AlimTalkData;
            if (talk == null)
                return;

            AlimTalkWorker worker = new AlimTalkWorker();
            worker.CommandComplete += result =>
            {
                if (!GOExCode.SUCCESS.Equals(result.code))
                {
                    GOMsgBox.Show(result, this);
                    return;
                }
                // After a successful delete the whole list is read again from page 0, rather than
                // only the one row being removed.
                Reload();
            };
            worker.RemoveTalkCommand(talk.messageId, talk.senderSeq);
        }

        // 보내고 닫히면 목록을 다시 읽는다
        private void Write_Click(object sender, RoutedEventArgs e)
        {
            AlimTalkWriteWindow writeWindow = new AlimTalkWriteWindow(null);
            writeWindow.Closed += (s, args) => Reload();
            writeWindow.Show();
        }
    }
}
