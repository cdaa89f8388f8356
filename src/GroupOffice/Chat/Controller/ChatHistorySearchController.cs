/*
 * Runs a paged keyword search over one chat's history and shows it in the window's
 * _chatSearchHistory list. SearchHistory resets the keyword, page counter and list, drops any
 * pending worker and asks for page 0. GetNextPage asks for the next page only while no request is
 * pending. Each response appends SearchResult rows and re-adds the one shared NextChatHistory item
 * at the end while more pages remain. searchWorker marks the pending request: it is set when a
 * request starts and cleared when its response arrives, and a response from a replaced worker is
 * dropped.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using GroupOffice.Chat.Model;
using GroupOffice.Chat.TransObject;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Config;
using GroupOffice.Util;

namespace GroupOffice.Chat.Controller
{
    /// <summary>
    /// 대화 검색 (_chatSearchHistory): 최근 것부터 한 페이지씩, 끝에 "다음" (NextChatHistory SEARCH). 서버 일은 ChatWorker
    /// </summary>
    public class ChatHistorySearchController
    {
        private const int PAGE_SIZE = 20;

        private readonly ChatWindow window;
        private readonly ObservableCollection<object> results = new ObservableCollection<object>();
        /// <summary>
        /// One shared instance, removed and re-added on each page, so it appears at most once and
        /// always last.
        /// </summary>
        private readonly NextChatHistory nextItem = new NextChatHistory() { source = NextChatHistoryType.SEARCH.ToString() };

        private ChatWorker searchWorker;
        private string keyword;
        /// <summary>
        /// Zero-based index of the page to ask for next. It is raised only after a successful
        /// response.
        /// </summary>
        private int nextPage;

        public ChatHistorySearchController(ChatWindow window)
        {
            this.window = window;
            window._chatSearchHistory.ItemsSource = results;
        }

        /// <summary>
        /// 첫 페이지부터 새로 찾는다 (빈 검색어는 결과를 지운다)
        /// </summary>
        public void SearchHistory(string keyword)
        {
            this.keyword = keyword == null ? string.Empty : keyword.Trim();
            nextPage = 0;
            results.Clear();
            window.SearchResultEmptyContentView.Visibility = Visibility.Collapsed;
            if (searchWorker != null)
            {
                searchWorker.ClearCommandCompleteDelegate();
                // Clearing the field also makes the handler's worker check drop any late response
                // from the old request.
                searchWorker = null;
            }
            if (StringUtil.isEmpty(this.keyword) || StringUtil.isEmpty(window.mDataCtx.ChatSeq))
                return;

            Search();
        }

        public void GetNextPage()
        {
            // A pending request blocks the call, so repeated clicks on the next item cannot fetch
            // the same page twice.
            if (searchWorker != null || StringUtil.isEmpty(keyword))
                return;
            Search();
        }

        private void Search()
        {
            ChatWorker worker = new ChatWorker();
            searchWorker = worker;
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                // Drops a response from a request that a newer search has replaced.
                if (worker != searchWorker)
                    return;
                searchWorker = null;

                ChatHistoryTO to = result.obj as ChatHistoryTO;
                // On failure the page counter stays put and searchWorker is already cleared, so
                // GetNextPage retries the same page.
                if (!GOExCode.SUCCESS.Equals(result.code) || to == null)
                {
                    GOMsgBox.Show(result, window);
                    return;
                }

                nextPage++;
                results.Remove(nextItem);
                foreach (ChatMessageTO message in to.data ?? new List<ChatMessageTO>())
                {
                    results.Add(new SearchResult() { messageId = message.messageId, message = message.message });
                }
                // A null page leaves the next item out. Example: page 0 returns 20 rows and
                // lastPage is not "true", so the list holds 20 rows and then the next item, and
                // the following request asks for page 1.
                if (to.page != null && !PageData.LASTPAGE_TRUE.Equals(to.page.lastPage))
                    results.Add(nextItem);

                // The count can be 0 only when no row has arrived for this keyword at all.
                if (results.Count == 0)
                {
                    window.SearchResultEmptyContentViewContent.Text = Properties.Resources.SEARCH_CHAT_NO_RESULT;
                    window.SearchResultEmptyContentView.Visibility = Visibility.Visible;
                }
            };
            worker.SearchChatHistoryCommand(window.mDataCtx.mChatType, window.mDataCtx.ChatSeq, window.GetChatUserSeq(), keyword, nextPage, PAGE_SIZE);
        }
    }
}
