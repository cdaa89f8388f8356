using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using GroupOffice.AttchFile.Model;
using GroupOffice.Chat.Model;
using GroupOffice.Chat.TransObject;
using GroupOffice.Chat.UrlMeta;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Common.Sqlite;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.ImageViewer.Entity;
using GroupOffice.SaveChat.Data;
using GroupOffice.SaveChat.Worker;
using GroupOffice.Util;

namespace GroupOffice.Chat.Controller
{
    /// <summary>
    /// 채팅창의 대화 내역 (_chatHistory): 최근 페이지, 이전 페이지, 검색한 메시지의 앞뒤 (검색 모드) 와 그 다음 페이지.
    /// 보낸/받은/알림 메시지를 말풍선 모델 (Left/Right...Speech, PresenceSpeech) 로 넣고 보내기 상태를 맞춘다. 서버 일은 ChatWorker
    /// </summary>
    public class ChatHistoryController
    {
        private const int PAGE_SIZE = 20;

        private static readonly Regex RE_URL = new Regex(@"((https?|ftp)://|w{3}[.])[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|]");
        /// <summary>
        /// Filled once on first use and shared by every window; if loading fails, the partial set
        /// is kept and loading is never retried.
        /// </summary>
        private static HashSet<string> emoticonNames;

        private readonly ChatWindow window;
        /// <summary>
        /// Holds the speech models plus the preItem and nextItem markers; it is bound once as
        /// ItemsSource and only ever changed in place.
        /// </summary>
        private readonly ObservableCollection<object> items = new ObservableCollection<object>();
        private readonly PreChatHistory preItem = new PreChatHistory();
        /// <summary>
        /// Single marker instances, found and removed by identity.
        /// </summary>
        private readonly NextChatHistory nextItem = new NextChatHistory() { source = NextChatHistoryType.HISTORY.ToString() };

        /// <summary>
        /// Newest running history request. Only its result is applied, and while it is set
        /// MoreChatHistory and RangeChatHistoryNextPage do not start.
        /// </summary>
        private ChatWorker historyWorker;
        private bool searchMode;

        public ChatHistoryController(ChatWindow window)
        {
            this.window = window;
            window._chatHistory.ItemsSource = items;
        }

        #region 내역 읽기

        /// <summary>
        /// 최근 한 페이지 (검색 모드를 끝낸다). 1:1 이면 대화 이름과 알림 설정도 읽는다
        /// </summary>
        public void InitializeChatHistory(string chatUserSeq)
        {
            // Search mode ends before loading so messages that arrive during the load are appended
            // and then kept as live items.
            EndSearchMode();
            window._HiddenChatGrid.Visibility = Visibility.Collapsed;
            if (StringUtil.isEmpty(window.mDataCtx.ChatSeq))
                return;

            if (window.mDataCtx.mChatType == ChatType.single)
                LoadChatSetting(chatUserSeq);

            // 지금 보이는 말풍선 (보내는 중인 것은 빼고): 읽은 페이지로 바뀐다
            List<object> shown = new List<object>();
            // Bubbles that are still sending or have failed are left out of this snapshot, so they
            // survive the reload.
            foreach (object item in items)
            {
                RightTextSpeech right = item as RightTextSpeech;
                if (right == null || right.SendState == SendMessageStatus.Success)
                    shown.Add(item);
            }

            Load(chatUserSeq, null, null, delegate (ChatHistoryTO to)
            {
                List<object> loaded = ToSpeeches(to);
                List<string> loadedIds = new List<string>();
                foreach (object speech in loaded)
                    loadedIds.Add(MessageIdOf(speech));

                // 읽는 동안 들어온 메시지와 보내는 중인 메시지는 남긴다
                List<object> live = new List<object>();
                foreach (object item in items)
                {
                    // Anything not in the snapshot arrived after the load started. It is kept
                    // unless the loaded page already has its messageId; items without an id are
                    // always kept.
                    if (item == preItem || item == nextItem || shown.Contains(item))
                        continue;
                    string id = MessageIdOf(item);
                    if (StringUtil.isEmpty(id) || !loadedIds.Contains(id))
                        live.Add(item);
                }

                // Order after the reload: the "previous" marker, the loaded page, then the live
                // items.
                items.Clear();
                if (HasPrevious(to))
                    items.Add(preItem);
                foreach (object speech in loaded)
                    items.Add(speech);
                foreach (object item in live)
                    items.Add(item);

                ScrollToEnd();
                ConfirmLastMessage();
                if (window.mDataCtx.mChatType == ChatType.single && window.ChatContextMenuManager != null)
                    window.ChatContextMenuManager.SetChatContextMenuType(ChatContextMenuType.TYPE_SINGLE);
            });
        }

        /// <summary>
        /// 맨 위 메시지 이전 한 페이지
        /// </summary>
        public void MoreChatHistory(string chatUserSeq)
        {
            object first = FirstSpeech();
            // Does nothing while a load is running or while no bubble has a messageId to page back
            // from.
            if (historyWorker != null || first == null)
                return;

            Load(chatUserSeq, MessageIdOf(first), ChatWorker.ARROW_PREV, delegate (ChatHistoryTO to)
            {
                items.Remove(preItem);
                List<object> loaded = ToSpeeches(to);
                // Walking backwards while inserting at 0 keeps the page's order; bubbles whose ids
                // are already shown are skipped.
                for (int i = loaded.Count - 1; i >= 0; i--)
                {
                    if (!Contains(MessageIdOf(loaded[i])))
                        items.Insert(0, loaded[i]);
                }
                if (HasPrevious(to))
                    items.Insert(0, preItem);
                // Brings the old first bubble back into view so the reader stays where they were.
                ScrollIntoView(first);
            });
        }

        /// <summary>
        /// messageId 앞뒤 한 페이지 (검색 결과에서): 최근까지 오지 않았으면 검색 모드 (보내기 막음, 끝에 "다음")
        /// </summary>
        public void RangeChatHistory(ChatHistoryRangeArrow arrow, string messageId, string chatUserSeq)
        {
            // No running-load check here: this request replaces historyWorker, and the result of
            // the earlier load is dropped.
            Load(chatUserSeq, messageId, arrow.ToString(), delegate (ChatHistoryTO to)
            {
                items.Clear();
                if (HasPrevious(to))
                    items.Add(preItem);
                object target = null;
                foreach (object speech in ToSpeeches(to))
                {
                    items.Add(speech);
                    // messageId must not be null; Equals is called on it.
                    if (messageId.Equals(MessageIdOf(speech)))
                        target = speech;
                }

                // Reaching the last page means the list runs up to the newest message, so new
                // messages can be appended again.
                if (IsLastPage(to))
                {
                    EndSearchMode();
                }
                else
                {
                    items.Add(nextItem);
                    // SetSearchMode is called only when the mode changes.
                    if (!searchMode)
                    {
                        searchMode = true;
                        window.SetSearchMode(true);
                    }
                }
                ScrollIntoView(target);
            });
        }

        /// <summary>
        /// 검색 모드에서 아래 메시지 다음 한 페이지, 최근까지 오면 검색 모드를 끝낸다
        /// </summary>
        public void RangeChatHistoryNextPage(string chatUserSeq)
        {
            object last = LastSpeech();
            if (historyWorker != null || last == null)
                return;

            Load(chatUserSeq, MessageIdOf(last), ChatWorker.ARROW_NEXT, delegate (ChatHistoryTO to)
            {
                items.Remove(nextItem);
                foreach (object speech in ToSpeeches(to))
                {
                    if (!Contains(MessageIdOf(speech)))
                        items.Add(speech);
                }

                if (IsLastPage(to))
                    EndSearchMode();
                else
                    items.Add(nextItem);
            });
        }

        /// <summary>
        /// messageId and arrow are null for the newest page. done runs only on success with a
        /// non-null ChatHistoryTO.
        /// </summary>
        private void Load(string chatUserSeq, string messageId, string arrow, Action<ChatHistoryTO> done)
        {
            ChatWorker worker = new ChatWorker();
            historyWorker = worker;
            window._LoadingGrid.Visibility = Visibility.Visible;
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                // A newer Load or DestroyMgt has replaced historyWorker; this stale result must
                // not touch the list or the loading grid.
                if (worker != historyWorker)
                    return;
                historyWorker = null;
                window._LoadingGrid.Visibility = Visibility.Collapsed;

                ChatHistoryTO to = result.obj as ChatHistoryTO;
                if (!GOExCode.SUCCESS.Equals(result.code) || to == null)
                {
                    Logger.writeError("ChatHistoryController/Load chatSeq=" + window.mDataCtx.ChatSeq + ", code=" + result.code + ", message=" + result.message);
                    // A cancelled request is only logged and not shown to the user.
                    if (!GOExCode.ERR_C_WORK_CANCEL.Equals(result.code))
                        GOMsgBox.Show(result, window);
                    return;
                }
                done(to);
            };
            worker.GetChatHistoryCommand(window.mDataCtx.mChatType, window.mDataCtx.ChatSeq, chatUserSeq, messageId, arrow, PAGE_SIZE);
        }

        /// <summary>
        /// 1:1 대화의 내 이름과 알림 설정
        /// </summary>
        private void LoadChatSetting(string chatUserSeq)
        {
            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                ChatMembersTO to = result.obj as ChatMembersTO;
                if (!GOExCode.SUCCESS.Equals(result.code) || to == null || to.data == null)
                {
                    Logger.writeError("ChatHistoryController/LoadChatSetting chatSeq=" + window.mDataCtx.ChatSeq + ", code=" + result.code);
                    return;
                }
                // Any value other than exactly "false", including null, counts as on.
                window.mDataCtx.PushSetting = !"false".Equals(to.data.pushSetting);
                // An empty room name keeps the current title.
                if (StringUtil.isNotEmpty(to.data.roomName))
                {
                    window.mDataCtx.RoomLabel = to.data.roomName;
                    window.mDataCtx.ChatTitle = to.data.roomName;
                }
            };
            worker.GetChatMembersCommand(ChatType.single, window.mDataCtx.ChatSeq, chatUserSeq);
        }

        #endregion

        #region 메시지 넣기

        /// <summary>
        /// 받은 메시지 (다른 기기에서 내가 보낸 것 포함). 읽음 알림 (confirm) 은 넣지 않고, 그 메시지 (내 것) 의 안 읽은 수를 맞춘다.
        /// 검색 모드이거나 스크롤이 위에 있으면 새 메시지 표시 (_HiddenChatGrid)
        /// </summary>
        public void AddChatMessage(ChatMessageTO cmto)
        {
            // The type is compared in upper case; a null type becomes empty, matches neither type
            // and is ignored.
            if (ChatMessageTO.TYPE_CONFIRM.Equals(Upper(cmto.type)))
            {
                RightTextSpeech read = FindMyMessage(cmto.messageId);
                // A read notice only updates my own bubble with that messageId; an empty count
                // leaves it unchanged.
                if (read != null && StringUtil.isNotEmpty(cmto.unreadCount))
                    read.UnreadCount = ToCount(cmto.unreadCount);
                return;
            }
            if (!ChatMessageTO.TYPE_CHAT.Equals(Upper(cmto.type)))
                return;
            // In search mode the list does not reach the newest page, so the message is not
            // inserted; only the new-message indicator is shown.
            if (searchMode)
            {
                window._HiddenChatGrid.Visibility = Visibility.Visible;
                return;
            }
            // A message already shown, for example one from a page just loaded, is not added
            // twice.
            if (Contains(cmto.messageId))
                return;
            Append(ToSpeech(cmto), false);
        }

        /// <summary>
        /// 대화방 알림 줄 (들어옴, 나감, 내보냄, 대화방 만들기)
        /// </summary>
        public void AddPresenceMessage(ChatMessageTO cmto)
        {
            if (searchMode)
                return;
            Append(new PresenceSpeech() { message = cmto.message }, false);
        }

        /// <summary>
        /// 받은 알림 (pubsub) 으로 새로 연 창: 그 메시지
        /// </summary>
        public void AddPubsubMessageOnNew(ChatMessageTO cmto)
        {
            Append(ToSpeech(cmto), true);
        }

        /// <summary>
        /// 이 기기에서 보낸 메시지가 채팅 포트로 돌아왔다: 보내는 중인 말풍선 (cid) 을 보냄으로, 없으면 넣는다
        /// </summary>
        public void UpdateChatStatus(ChatMessageTO cmto)
        {
            // When no bubble has this cid, the message is handled as a received one; that path
            // skips it if its messageId is already shown.
            RightTextSpeech speech = FindSendMessage(cmto.cid);
            if (speech == null)
            {
                AddChatMessage(cmto);
                return;
            }

            speech.messageId = cmto.messageId;
            speech.regDate = ToTime(cmto.regDate);
            speech.UnreadCount = ToCount(cmto.unreadCount);
            speech.SendState = SendMessageStatus.Success;
            if (speech.uploadFile != null && cmto.attach != null)
            {
                speech.uploadFile.attId = cmto.attach.attId;
                // A thumbnail that is already set, such as the local path of an uploaded photo, is
                // kept.
                if (StringUtil.isNotEmpty(cmto.attach.thumbnailPath) && StringUtil.isEmpty(speech.uploadFile.photoSmallFullPath))
                    speech.uploadFile.photoSmallFullPath = UrlManager.getDefaultServerURL() + cmto.attach.thumbnailPath;
                speech.uploadFile.uploadStatus = FileDownUploadStatus.UploadComplete;
                speech.InvalidateProperty("uploadFile");
            }
            speech.InvalidateProperty("SendState");
            speech.InvalidateProperty("regDate");
        }

        /// <summary>
        /// 보낼 글 (이모티콘 이름이면 이모티콘) 말풍선, 보내는 중
        /// </summary>
        public RightTextSpeech AddSendMessage(string cid, string message, string chatUserSeq)
        {
            // Only a message exactly equal to an emoticon name becomes an emoticon; emoticons get
            // no URL preview.
            RightTextSpeech speech = IsEmoticon(message) ? new RightEmoticonSpeech() : new RightTextSpeech();
            SetRight(speech, cid, message, chatUserSeq);
            if (!(speech is RightEmoticonSpeech))
                StartUrlMeta(speech, message);
            Append(speech, true);
            return speech;
        }

        /// <summary>
        /// 보낼 파일 말풍선, 올리는 중
        /// </summary>
        public RightFileSpeech AddSendFile(string cid, string filePath, string chatUserSeq)
        {
            RightFileSpeech speech = new RightFileSpeech();
            SetRight(speech, cid, Path.GetFileName(filePath), chatUserSeq);
            speech.uploadFile = new AttachFileFileEntity()
            {
                attName = Path.GetFileName(filePath),
                attSize = new FileInfo(filePath).Length.ToString(),
                attFilePath = filePath,
                photoSmallFullPath = StringUtil.getFileTypeFromPath(filePath) == FileType.photo ? filePath : null,
                uploadStatus = FileDownUploadStatus.UploadFileUploading
            };
            Append(speech, true);
            return speech;
        }

        private void SetRight(RightTextSpeech speech, string cid, string message, string chatUserSeq)
        {
            speech.chatType = window.mDataCtx.mChatType;
            speech.chatSeq = window.mDataCtx.ChatSeq;
            speech.chatUserSeq = chatUserSeq;
            speech.cid = cid;
            speech.message = message;
            // Sent bubbles start as Sending; SetReceivedRight overrides this with Success.
            speech.SendState = SendMessageStatus.Sending;
        }

        /// <summary>
        /// 보내지 못한 메시지 말풍선을 뺀다
        /// </summary>
        public void RemoveSendFailMessage(string cid)
        {
            RightTextSpeech speech = FindSendMessage(cid);
            if (speech != null)
                items.Remove(speech);
        }

        public RightTextSpeech FindSendMessage(string cid)
        {
            // An empty cid never matches, so received bubbles without a cid are never taken for a
            // pending send.
            if (StringUtil.isEmpty(cid))
                return null;
            foreach (object item in items)
            {
                RightTextSpeech speech = item as RightTextSpeech;
                if (speech != null && cid.Equals(speech.cid))
                    return speech;
            }
            return null;
        }

        /// <summary>
        /// messageId 의 파일 말풍선 (LeftFileSpeech 또는 RightFileSpeech)
        /// </summary>
        public object FindFileSpeech(string messageId)
        {
            foreach (object item in items)
            {
                if (FileOf(item) != null && StringUtil.isNotEmpty(messageId) && messageId.Equals(MessageIdOf(item)))
                    return item;
            }
            return null;
        }

        private void Append(object speech, bool scroll)
        {
            // Read before adding, because the new item grows ScrollableHeight and would make the
            // view look scrolled up.
            bool atBottom = IsScrollAtBottom();
            items.Add(speech);
            // Follows the new item only when asked to or when the user was already at the bottom;
            // otherwise the indicator is shown so a reader scrolled up is not moved.
            if (scroll || atBottom)
                ScrollToEnd();
            else
                window._HiddenChatGrid.Visibility = Visibility.Visible;
        }

        #endregion

        #region 말풍선 모델

        private List<object> ToSpeeches(ChatHistoryTO to)
        {
            List<object> speeches = new List<object>();
            // Null data gives an empty page.
            foreach (ChatMessageTO message in to.data ?? new List<ChatMessageTO>())
            {
                speeches.Add(ToSpeech(message));
            }
            return speeches;
        }

        private object ToSpeech(ChatMessageTO cmto)
        {
            string chatUserSeq = window.GetChatUserSeq();
            bool mine = cmto.from != null && ApplicationCommonData.data.GroupCompany.ExistGroupInUser(cmto.from.userSeq);
            string senderName = cmto.from == null ? string.Empty : cmto.from.userName;

            if (cmto.attach != null)
            {
                AttachFileFileEntity file = new AttachFileFileEntity()
                {
                    attId = cmto.attach.attId,
                    attName = cmto.attach.attName,
                    attSize = cmto.attach.attSize,
                    photoSmallFullPath = StringUtil.isEmpty(cmto.attach.thumbnailPath) ? null : UrlManager.getDefaultServerURL() + cmto.attach.thumbnailPath,
                    uploadStatus = mine ? FileDownUploadStatus.UploadComplete : FileDownUploadStatus.DownloadReady
                };
                // Other people's files wait to be downloaded; my own are already uploaded.
                if (!mine)
                    return new LeftFileSpeech() { messageId = cmto.messageId, uploadFile = file, senderName = senderName, regDate = ToTime(cmto.regDate) };

                RightFileSpeech right = new RightFileSpeech() { uploadFile = file };
                SetReceivedRight(right, cmto, chatUserSeq);
                return right;
            }

            if (mine)
            {
                RightTextSpeech right = IsEmoticon(cmto.message) ? new RightEmoticonSpeech() : new RightTextSpeech();
                SetReceivedRight(right, cmto, chatUserSeq);
                if (!(right is RightEmoticonSpeech))
                    StartUrlMeta(right, right.message);
                return right;
            }

            LeftTextSpeech left = new LeftTextSpeech()
            {
                chatType = window.mDataCtx.mChatType,
                chatSeq = window.mDataCtx.ChatSeq,
                chatUserSeq = chatUserSeq,
                messageId = cmto.messageId,
                message = cmto.message,
                senderName = senderName,
                regDate = ToTime(cmto.regDate)
            };
            StartUrlMeta(left, left.message);
            return left;
        }

        private void SetReceivedRight(RightTextSpeech speech, ChatMessageTO cmto, string chatUserSeq)
        {
            SetRight(speech, cmto.cid, cmto.message, chatUserSeq);
            speech.messageId = cmto.messageId;
            speech.regDate = ToTime(cmto.regDate);
            speech.UnreadCount = ToCount(cmto.unreadCount);
            speech.SendState = SendMessageStatus.Success;
        }

        /// <summary>
        /// 글에 URL 이 있으면 미리보기 (OGMeta) 를 읽어 ogMetaData 에 넣는다
        /// </summary>
        private void StartUrlMeta(DataContextBase speech, string message)
        {
            // Only the first URL in the message is previewed.
            Match match = message == null ? Match.Empty : RE_URL.Match(message);
            if (!match.Success)
                return;

            string url = match.Value.StartsWith("www.", StringComparison.OrdinalIgnoreCase) ? "http://" + match.Value : match.Value;
            BackgroundWorker worker = new BackgroundWorker();
            // The page is fetched on a background thread; RunWorkerCompleted returns to the
            // context that started the worker.
            worker.DoWork += (sender, e) => e.Result = OGMeta.GetMetaData(url);
            worker.RunWorkerCompleted += (sender, e) =>
            {
                // A failed fetch or a null result leaves the bubble without a preview and shows no
                // error.
                OGMeta meta = e.Error == null ? e.Result as OGMeta : null;
                if (meta == null)
                    return;
                // Callers pass only LeftTextSpeech or RightTextSpeech (or their subclasses); any
                // other type fails the cast.
                if (speech is LeftTextSpeech)
                    ((LeftTextSpeech)speech).ogMetaData = meta;
                else
                    ((RightTextSpeech)speech).ogMetaData = meta;
                speech.InvalidateProperty("ogMetaData");
            };
            worker.RunWorkerAsync();
        }

        private static bool IsEmoticon(string message)
        {
            if (emoticonNames == null)
            {
                HashSet<string> names = new HashSet<string>();
                try
                {
                    List<EmoticonItem> themes = ImageLoader.LoadTheme();
                    foreach (EmoticonItem theme in themes)
                    {
                        foreach (EmoticonItem emoticon in ImageLoader.LoadEmoticon(theme.index))
                            names.Add(emoticon.emoticonName);
                    }
                }
                catch (Exception e)
                {
                    Logger.writeError("ChatHistoryController/IsEmoticon Exception " + e.Message);
                }
                emoticonNames = names;
            }
            return message != null && emoticonNames.Contains(message);
        }

        private static string ToTime(string regDate)
        {
            DateTime date;
            // Today's messages show only the time, such as "14:05"; older ones show the date as
            // well. Text that cannot be parsed is returned as it is, and null stays null.
            if (regDate != null && DateTime.TryParse(regDate, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
                return date.ToString(date.Date == DateTime.Today ? "HH:mm" : "yyyy-MM-dd HH:mm");
            return regDate;
        }

        private static int ToCount(string value)
        {
            int count;
            // Non-numeric, zero or negative values give 0: "3" gives 3 and "-1" gives 0.
            return int.TryParse(value, out count) && count > 0 ? count : 0;
        }

        private RightTextSpeech FindMyMessage(string messageId)
        {
            foreach (object item in items)
            {
                RightTextSpeech speech = item as RightTextSpeech;
                if (speech != null && StringUtil.isNotEmpty(messageId) && messageId.Equals(speech.messageId))
                    return speech;
            }
            return null;
        }

        private static string Upper(string value)
        {
            return value == null ? string.Empty : value.ToUpper();
        }

        /// <summary>
        /// RightTextSpeech is tested first and also covers the Right file and emoticon bubbles.
        /// Markers and presence lines have no id and return null.
        /// </summary>
        private static string MessageIdOf(object item)
        {
            if (item is RightTextSpeech) return ((RightTextSpeech)item).messageId;
            if (item is LeftTextSpeech) return ((LeftTextSpeech)item).messageId;
            if (item is LeftFileSpeech) return ((LeftFileSpeech)item).messageId;
            return null;
        }

        private static AttachFileFileEntity FileOf(object item)
        {
            if (item is RightFileSpeech) return ((RightFileSpeech)item).uploadFile;
            if (item is LeftFileSpeech) return ((LeftFileSpeech)item).uploadFile;
            return null;
        }

        private bool Contains(string messageId)
        {
            // An empty id is never treated as present, so bubbles without ids are never
            // deduplicated.
            if (StringUtil.isEmpty(messageId))
                return false;
            foreach (object item in items)
            {
                if (messageId.Equals(MessageIdOf(item)))
                    return true;
            }
            return false;
        }

        private object FirstSpeech()
        {
            // Skips markers, presence lines and unsent bubbles; paging needs a server messageId.
            foreach (object item in items)
            {
                if (StringUtil.isNotEmpty(MessageIdOf(item)))
                    return item;
            }
            return null;
        }

        private object LastSpeech()
        {
            for (int i = items.Count - 1; i >= 0; i--)
            {
                if (StringUtil.isNotEmpty(MessageIdOf(items[i])))
                    return items[i];
            }
            return null;
        }

        private static bool HasPrevious(ChatHistoryTO to)
        {
            int first;
            // A page number above 0 shows the "previous" marker; "0", a missing value or an
            // unparsable value does not.
            return to.page != null && int.TryParse(to.page.page, out first) && first > 0;
        }

        private static bool IsLastPage(ChatHistoryTO to)
        {
            // Missing page info counts as the last page, which ends search mode.
            return to.page == null || PageData.LASTPAGE_TRUE.Equals(to.page.lastPage);
        }

        #endregion

        /// <summary>
        /// 가장 최근 메시지까지 읽음: 창이 활성이면 바로, 아니면 활성화될 때 (ChatWindow.Window_Activated)
        /// </summary>
        private void ConfirmLastMessage()
        {
            object last = LastSpeech();
            if (last == null)
                return;
            // An inactive window stores the id and confirms it when it is activated.
            if (window.IsActive)
                window.ConfirmManager.confirmChatMessage(MessageIdOf(last));
            else
                window.mRecvChatMessageId = MessageIdOf(last);
        }

        private void EndSearchMode()
        {
            // Safe to call repeatedly. When it leaves search mode in a room that was left, the
            // leave state is applied again.
            if (!searchMode)
                return;
            searchMode = false;
            window.SetSearchMode(false);
            if (window.IsLeaveRoom)
                window.SetLeaveChatWindow();
        }

        /// <summary>
        /// 보이는 대화 내역을 "[시각] 이름: 글" 줄로 저장한 대화에 넣고, 저장한 대화 목록을 연다
        /// </summary>
        public void SaveChatHistoryToSqlite()
        {
            StringBuilder content = new StringBuilder();
            foreach (object item in items)
            {
                // Markers and my unsent or failed bubbles give null and are skipped. My file
                // bubbles are RightTextSpeech too, so their line holds the file name set as
                // message.
                string line = ToSaveLine(item);
                if (line != null)
                    content.AppendLine(line);
            }

            SaveChatSqliteTask task = new SaveChatSqliteTask();
            // SQLite 작업의 완료는 UI 스레드가 아닐 수 있다
            task.delegateTaskComplete += obj => window.Dispatcher.Invoke(() =>
            {
                SqliteResultTO result = obj as SqliteResultTO;
                if (result != null && GOExCode.SUCCESS.Equals(result.code))
                    SaveChatWindowManager.GetInstance().ShowSaveChatListWindow(true, window);
                else
                    GOMsgBox.Show(Properties.Resources.ALERT_SAVECHAT_SAVE_FAIL, window);
            });
            // The conversation is saved under the current chat title.
            task.SaveChat(window.mDataCtx.ChatTitle, content.ToString());
        }

        private static string ToSaveLine(object item)
        {
            if (item is PresenceSpeech)
                return ((PresenceSpeech)item).message;
            if (item is LeftTextSpeech)
            {
                LeftTextSpeech left = (LeftTextSpeech)item;
                return "[" + left.regDate + "] " + left.senderName + ": " + left.message;
            }
            if (item is LeftFileSpeech)
            {
                LeftFileSpeech left = (LeftFileSpeech)item;
                // ToSpeech always sets uploadFile on LeftFileSpeech.
                return "[" + left.regDate + "] " + left.senderName + ": " + left.uploadFile.attName;
            }
            if (item is RightTextSpeech && ((RightTextSpeech)item).SendState == SendMessageStatus.Success)
            {
                RightTextSpeech right = (RightTextSpeech)item;
                return "[" + right.regDate + "] " + ApplicationCommonData.data.My.UserName + ": " + right.message;
            }
            return null;
        }

        /// <summary>
        /// 1:1 대화의 알림 켜기/끄기
        /// </summary>
        public void SetEachChatAlrimSetting(string chatUserSeq, bool pushSetting)
        {
            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                if (GOExCode.SUCCESS.Equals(result.code))
                    window.mDataCtx.PushSetting = pushSetting;
                else
                    GOMsgBox.Show(result, window);
            };
            worker.SetPushSettingCommand(window.mDataCtx.mChatType, window.mDataCtx.ChatSeq, chatUserSeq, pushSetting);
        }

        /// <summary>
        /// 대화 내역의 이미지 (받은 것, 올린 것) 를 이미지 뷰어 목록으로, selectedIndex 는 messageId 의 위치
        /// </summary>
        public List<ImageViewerItem> FilterImageItems(string messageId, ref int selectedIndex)
        {
            List<ImageViewerItem> images = new List<ImageViewerItem>();
            foreach (object item in items)
            {
                AttachFileFileEntity file = FileOf(item);
                // Images with no attId, such as my photo still uploading, are left out of the
                // viewer.
                if (file == null || StringUtil.isEmpty(file.photoSmallFullPath) || StringUtil.isEmpty(file.attId))
                    continue;
                // selectedIndex is the position in the filtered list. If no image matches, the
                // caller's value stays as it was.
                if (messageId != null && messageId.Equals(MessageIdOf(item)))
                    selectedIndex = images.Count;
                images.Add(new ImageViewerItem() { attId = file.attId, attName = file.attName, attSize = file.attSize, photoSmallFullPath = file.photoSmallFullPath });
            }
            return images;
        }

        public bool isSearchMode()
        {
            return searchMode;
        }

        public void DestroyMgt()
        {
            if (historyWorker != null)
            {
                // Handlers are removed before cancelling, and historyWorker is cleared so a late
                // result fails the check in Load.
                historyWorker.ClearCommandCompleteDelegate();
                historyWorker.CancelCommand();
                historyWorker = null;
            }
            items.Clear();
        }

        #region 스크롤

        private bool IsScrollAtBottom()
        {
            ScrollViewer scrollViewer = ControlUtil.GetScrollVeiwerFromTreeView(window._chatHistory);
            // A missing ScrollViewer counts as at the bottom; the tolerance of less than 1 absorbs
            // fractional offsets.
            return scrollViewer == null || scrollViewer.ScrollableHeight - scrollViewer.VerticalOffset < 1;
        }

        private void ScrollToEnd()
        {
            // Background priority lets layout of the new items finish before scrolling, so
            // ScrollToEnd reaches the real end.
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                ScrollViewer scrollViewer = ControlUtil.GetScrollVeiwerFromTreeView(window._chatHistory);
                if (scrollViewer != null)
                    scrollViewer.ScrollToEnd();
            }), DispatcherPriority.Background);
        }

        private void ScrollIntoView(object item)
        {
            if (item == null)
                return;
            window.Dispatcher.BeginInvoke(new Action(() =>
            {
                // The container is null if it has not been generated yet; then nothing scrolls.
                TreeViewItem container = window._chatHistory.ItemContainerGenerator.ContainerFromItem(item) as TreeViewItem;
                if (container != null)
                    container.BringIntoView();
            }), DispatcherPriority.Background);
        }

        #endregion
    }
}
