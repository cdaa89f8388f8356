/*
 * Runs chat REST commands against the server, one command per worker. Each public command method
 * builds a request object and URL, and `command` stores both in `mParamMap` under `F_URL` and
 * `F_PARAM` before starting the worker through `initCommand`. `excuteCommand` later reads them
 * back and branches on `mCommand` to `Request`, `SendFile` or `DownloadFile`; each of these turns
 * a response or an exception into the worker's result through `SetResult`. File commands also put
 * the local path under `F_FILEPATH`, and must do so before calling `command`. Transfers block in
 * `WaitServerData` until `ServerData` calls back, and they forward progress and cancellation while
 * they wait.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using GroupOffice.Chat.Model;
using GroupOffice.Chat.TransObject;
using GroupOffice.Common;
using GroupOffice.Common.Server;
using GroupOffice.Define;
using GroupOffice.Properties;
using GroupOffice.Util;

namespace GroupOffice.Chat.Worker
{
    /// <summary>
    /// 채팅 서버 작업. 한 worker 가 command 하나를 실행하고 CommandComplete 로 결과 (obj: 서버 응답 TO) 를 알린다.
    /// 파일 보내기/받기는 CommandStatus 로 진행 상태 (DownUploadStatusInfo) 를 알리고 CancelCommand 로 멈춘다
    /// </summary>
    public class ChatWorker : ServerWorkerBase
    {
        /// <summary>
        /// 대화 내역 범위: messageId 이전, 이후 (앞뒤는 ChatHistoryRangeArrow.center)
        /// </summary>
        public const string ARROW_PREV = "prev";
        public const string ARROW_NEXT = "next";

        /// <summary>
        /// 첨부 목록 종류
        /// </summary>
        public const string FILETYPE_IMAGE = "image";
        public const string FILETYPE_FILE = "file";

        /// <summary>
        /// Command ids. Each value selects one branch in `excuteCommand`, so the values must stay
        /// distinct. `CMD_SEND_FILE` and `CMD_DOWNLOAD_FILE` are also tested in `command`.
        /// </summary>
        private const int CMD_ROOM_RENAME = 1;
        private const int CMD_ROOM_LEAVE = 2;
        private const int CMD_ROOM_KICKOUT = 3;
        private const int CMD_CHAT_REMOVE = 4;
        private const int CMD_CREATE_ROOM = 5;
        private const int CMD_INVITE_MEMBER = 6;
        private const int CMD_CHAT_MEMBERS = 7;
        private const int CMD_SEND_MESSAGE = 8;
        private const int CMD_SEND_FILE = 9;
        private const int CMD_DOWNLOAD_FILE = 10;
        private const int CMD_CHAT_HISTORY = 11;
        private const int CMD_SEARCH_HISTORY = 12;
        private const int CMD_ATTACH_LIST = 13;
        private const int CMD_CONFIRM = 14;
        private const int CMD_PUSH_SETTING = 15;
        private const int CMD_UNREAD = 16;

        /// <summary>
        /// Keys into `mParamMap`. `command` always adds `F_URL` and `F_PARAM`. Only the two file
        /// commands add `F_FILEPATH`, and they add it first so that `excuteCommand` can read it.
        /// </summary>
        private const string F_URL = "F_URL";
        private const string F_PARAM = "F_PARAM";
        private const string F_FILEPATH = "F_FILEPATH";

        public void SetRoomReNameCommand(string chatSeq, string roomName, string userSeq, ChatType chatType)
        {
            // The body carries the new name and the requester. `excuteCommand` sends it as a PUT
            // to the chat URL plus `URL_ROOM_RENAME_SUB`.
            RoomReNameReqTO param = new RoomReNameReqTO() { userSeq = userSeq, chatRoomName = roomName };
            command(CMD_ROOM_RENAME, ChatUrl(chatType, chatSeq) + UrlManager.URL_ROOM_RENAME_SUB, param);
        }

        public void RoomLeaveCommand(string chatSeq, string chatUserSeq)
        {
            // Leave and kickout share the URL shape `room/{chatSeq}/members/{seq}`. Leave puts the
            // leaving user in both the path and the body. Kickout puts the target in the path and
            // the requester in the body. Both become DELETE requests in `excuteCommand`.
            command(CMD_ROOM_LEAVE, ChatUrl(ChatType.room, chatSeq) + "/members/" + chatUserSeq, new ChatReqTO() { userSeq = chatUserSeq });
        }

        public void RoomKickoutCommand(string chatSeq, string chatUserSeq, string memberSeq)
        {
            command(CMD_ROOM_KICKOUT, ChatUrl(ChatType.room, chatSeq) + "/members/" + memberSeq, new ChatReqTO() { userSeq = chatUserSeq });
        }

        /// <summary>
        /// 대화 삭제: 1:1 은 내 대화 내역을 지우고, 대화방은 나가면서 지운다
        /// </summary>
        public void ChatRemoveCommand(string chatSeq, ChatType chatType, string userSeq)
        {
            // Sent as a DELETE to the chat URL for `chatType`. The response is parsed as
            // `RemoveChatHistoryTO`.
            command(CMD_CHAT_REMOVE, ChatUrl(chatType, chatSeq), new ChatReqTO() { userSeq = userSeq });
        }

        /// <summary>
        /// 나 (My.UserId) 와 members 로 대화방을 만든다
        /// </summary>
        public void CreateRoomCommand(List<ChatMemberModelItem> members)
        {
            // The creator goes only in `userSeq`; `members` holds just the seqs passed in. An
            // empty list still sends a request, with an empty members array.
            ChatReqTO param = new ChatReqTO() { userSeq = ApplicationCommonData.data.My.UserId, members = new List<string>() };
            foreach (ChatMemberModelItem member in members)
            {
                param.members.Add(member.memberSeq);
            }
            // Posts to the rooms collection itself; no `chatSeq` exists yet.
            command(CMD_CREATE_ROOM, UrlManager.GetServerContext() + UrlManager.URL_CHAT_ROOMS, param);
        }

        public void InviteRoomMemberCommand(string chatSeq, string chatUserSeq, List<string> memberSeqs)
        {
            // `memberSeqs` is passed through as given. It becomes a POST in `excuteCommand`.
            command(CMD_INVITE_MEMBER, ChatUrl(ChatType.room, chatSeq) + "/members", new ChatReqTO() { userSeq = chatUserSeq, members = memberSeqs });
        }

        /// <summary>
        /// 대화의 멤버, 이름, 알림 설정
        /// </summary>
        public void GetChatMembersCommand(ChatType chatType, string chatSeq, string chatUserSeq)
        {
            // The chat type goes as its description string. This is a GET, so `Request` sends
            // these fields as a query string rather than in a path.
            ChatReqTO param = new ChatReqTO() { userSeq = chatUserSeq, chatType = DefineString.GetDescription(chatType), chatSeq = chatSeq };
            command(CMD_CHAT_MEMBERS, UrlManager.GetServerContext() + UrlManager.URL_CHAT_MEMBERS, param);
        }

        /// <summary>
        /// 글 또는 이모티콘 (이름) 보내기
        /// </summary>
        public void SendMessageCommand(ChatType chatType, string chatSeq, string chatUserSeq, string message, string cid)
        {
            // The XMPP resource goes with the message, alongside the text, `cid` and sender.
            ChatReqTO param = new ChatReqTO() { userSeq = chatUserSeq, message = message, cid = cid, resource = ApplicationCommonData.data.Xmpp.Resource };
            command(CMD_SEND_MESSAGE, ChatUrl(chatType, chatSeq), param);
        }

        /// <summary>
        /// 파일을 올리고 (URL_CHAT_FILES) 그 파일의 메시지를 보낸다
        /// </summary>
        public void SendFileCommand(ChatType chatType, string chatSeq, string chatUserSeq, string filePath, string cid)
        {
            // The message text is the file name taken from the path. `attId` stays unset here and
            // is filled in by `SendFile` after the upload.
            ChatReqTO param = new ChatReqTO() { userSeq = chatUserSeq, message = StringUtil.getFileNameExtractFromPath(filePath), cid = cid, resource = ApplicationCommonData.data.Xmpp.Resource };
            // Must come before `command`, because `excuteCommand` reads `F_FILEPATH` from the map
            // when the send-file branch runs.
            mParamMap.Add(F_FILEPATH, filePath);
            command(CMD_SEND_FILE, ChatUrl(chatType, chatSeq), param);
        }

        public void DownloadFileCommand(string attId, string attName, string filePath)
        {
            mParamMap.Add(F_FILEPATH, filePath);
            // The attachment name is URL-encoded as a path segment. `F_PARAM` is stored as null;
            // `DownloadFile` uses only the URL and the local path.
            command(CMD_DOWNLOAD_FILE, UrlManager.GetServerContext() + UrlManager.URL_CHAT_FILES + "/" + attId + "/" + StringUtil.UrlEncode(attName), null);
        }

        /// <summary>
        /// 대화 내역 size 개: messageId 가 없으면 최근 것, 있으면 arrow (ARROW_*) 쪽
        /// </summary>
        public void GetChatHistoryCommand(ChatType chatType, string chatSeq, string chatUserSeq, string messageId, string arrow, int size)
        {
            // Null or empty `messageId` and `arrow` still go as fields. `size` is sent as a
            // string, for example 30 becomes "30".
            ChatReqTO param = new ChatReqTO() { userSeq = chatUserSeq, messageId = messageId, arrow = arrow, size = size.ToString() };
            // Only `single` uses `URL_CHAT_LIST`; room and pubsub both use `URL_CHAT_ROOMS`. This
            // differs from `ChatUrl`, which maps pubsub to `URL_CHAT_PUB`.
            string baseUrl = chatType == ChatType.single ? UrlManager.URL_CHAT_LIST : UrlManager.URL_CHAT_ROOMS;
            command(CMD_CHAT_HISTORY, UrlManager.GetServerContext() + baseUrl + "/" + chatSeq, param);
        }

        /// <summary>
        /// keyword 가 든 메시지, 최근 것부터 page 번째 (0 부터)
        /// </summary>
        public void SearchChatHistoryCommand(ChatType chatType, string chatSeq, string chatUserSeq, string keyword, int page, int size)
        {
            // Search uses a single fixed URL and carries the chat type and seq as parameters
            // rather than in the path. `page` and `size` are sent as strings.
            ChatReqTO param = new ChatReqTO() { userSeq = chatUserSeq, chatType = DefineString.GetDescription(chatType), chatSeq = chatSeq, keyword = keyword, page = page.ToString(), size = size.ToString() };
            command(CMD_SEARCH_HISTORY, UrlManager.GetServerContext() + UrlManager.URL_SEARCH_CHAT_LIST, param);
        }

        /// <summary>
        /// 대화의 첨부 (fileType: FILETYPE_IMAGE / FILETYPE_FILE), 최근 것부터 page 번째
        /// </summary>
        public void GetAttachListCommand(ChatType chatType, string chatSeq, string chatUserSeq, string fileType, int page, int size)
        {
            ChatReqTO param = new ChatReqTO() { userSeq = chatUserSeq, fileType = fileType, page = page.ToString(), size = size.ToString() };
            // `single` maps to `URL_ATTACH_BUDDY`; any other type maps to `URL_ATTACH_ROOM`.
            string baseUrl = chatType == ChatType.single ? UrlManager.URL_ATTACH_BUDDY : UrlManager.URL_ATTACH_ROOM;
            command(CMD_ATTACH_LIST, UrlManager.GetServerContext() + baseUrl + "/" + chatSeq, param);
        }

        /// <summary>
        /// messageId 까지 읽음
        /// </summary>
        public void ConfirmCommand(ChatType chatType, string chatSeq, string chatUserSeq, string messageId)
        {
            // POST to `{chat}/confirm` with the last read message id and the XMPP resource.
            command(CMD_CONFIRM, ChatUrl(chatType, chatSeq) + "/confirm", new ChatReqTO() { userSeq = chatUserSeq, messageId = messageId, resource = ApplicationCommonData.data.Xmpp.Resource });
        }

        /// <summary>
        /// 대화 (1:1, 방) 의 알림 사용
        /// </summary>
        public void SetPushSettingCommand(ChatType chatType, string chatSeq, string chatUserSeq, bool pushSetting)
        {
            // The bool is sent as the lowercase string "true" or "false".
            ChatReqTO param = new ChatReqTO() { userSeq = chatUserSeq, push = pushSetting ? "true" : "false" };
            command(CMD_PUSH_SETTING, ChatUrl(chatType, chatSeq) + "/push", param);
        }

        public void GetUnreadCommand(string userSeq)
        {
            command(CMD_UNREAD, UrlManager.GetServerContext() + UrlManager.URL_CHAT_UNREAD, new ChatReqTO() { userSeq = userSeq });
        }

        /// <summary>
        /// Called last by every public command. It records the URL and parameter, then starts the
        /// worker. The second `initCommand` argument is true only for the send-file and
        /// download-file commands.
        /// </summary>
        private void command(int cmd, string url, BaseReqTransObject param)
        {
            mParamMap.Add(F_URL, url);
            mParamMap.Add(F_PARAM, param);
            initCommand(cmd, cmd == CMD_SEND_FILE || cmd == CMD_DOWNLOAD_FILE);
        }

        /// <summary>
        /// Builds `context + base + "/" + chatSeq`. `room` maps to `URL_CHAT_ROOMS`, `pubsub` to
        /// `URL_CHAT_PUB`, and every other type falls back to `URL_CHAT_BUDDY`. For example, room
        /// with seq "42" gives `context + URL_CHAT_ROOMS + "/42"`.
        /// </summary>
        private static string ChatUrl(ChatType chatType, string chatSeq)
        {
            string baseUrl = UrlManager.URL_CHAT_BUDDY;
            if (chatType == ChatType.room)
                baseUrl = UrlManager.URL_CHAT_ROOMS;
            else if (chatType == ChatType.pubsub)
                baseUrl = UrlManager.URL_CHAT_PUB;
            return UrlManager.GetServerContext() + baseUrl + "/" + chatSeq;
        }

        /// <summary>
        /// Worker body. It reads back what `command` stored; the `as` casts yield null for a
        /// missing or differently typed entry, as with the null `F_PARAM` of a download.
        /// </summary>
        protected override void excuteCommand(object sender, DoWorkEventArgs e)
        {
            string url = mParamMap[F_URL] as string;
            BaseReqTransObject param = mParamMap[F_PARAM] as BaseReqTransObject;

            switch (mCommand)
            {
                case CMD_ROOM_RENAME:
                    Request<RoomReNameTo>(ServerData.CommandType.PUT, url, param);
                    break;
                case CMD_ROOM_LEAVE:
                case CMD_ROOM_KICKOUT:
                case CMD_INVITE_MEMBER:
                case CMD_CONFIRM:
                    // One branch for four commands. Invite and confirm use POST, while leave and
                    // kickout use DELETE; all four are parsed only as the common
                    // `BaseTransObject`.
                    Request<BaseTransObject>(mCommand == CMD_INVITE_MEMBER || mCommand == CMD_CONFIRM ? ServerData.CommandType.POST : ServerData.CommandType.DELETE, url, param);
                    break;
                case CMD_CHAT_REMOVE:
                    Request<RemoveChatHistoryTO>(ServerData.CommandType.DELETE, url, param);
                    break;
                case CMD_CREATE_ROOM:
                    Request<CreateRoomTO>(ServerData.CommandType.POST, url, param);
                    break;
                case CMD_CHAT_MEMBERS:
                    Request<ChatMembersTO>(ServerData.CommandType.GET, url, param);
                    break;
                case CMD_SEND_MESSAGE:
                    Request<SendMessageTO>(ServerData.CommandType.POST, url, param);
                    break;
                case CMD_SEND_FILE:
                    // The cast holds because `SendFileCommand` always stores a `ChatReqTO` as
                    // `F_PARAM`.
                    SendFile(url, (ChatReqTO)param, mParamMap[F_FILEPATH] as string);
                    break;
                case CMD_DOWNLOAD_FILE:
                    DownloadFile(url, mParamMap[F_FILEPATH] as string);
                    break;
                case CMD_CHAT_HISTORY:
                case CMD_SEARCH_HISTORY:
                case CMD_ATTACH_LIST:
                    // History, search and attachment lists all parse into the same `ChatHistoryTO`
                    // response type.
                    Request<ChatHistoryTO>(ServerData.CommandType.GET, url, param);
                    break;
                case CMD_PUSH_SETTING:
                    Request<EhachChatPushSettingTO>(ServerData.CommandType.PUT, url, param);
                    break;
                case CMD_UNREAD:
                    Request<ChatUnreadTO>(ServerData.CommandType.GET, url, param);
                    break;
            }
        }

        /// <summary>
        /// 요청 하나 (GET 은 query string, 나머지는 JSON body), 세션이 끊겼으면 재로그인 후 다시
        /// </summary>
        private void Request<T>(ServerData.CommandType method, string url, BaseReqTransObject param) where T : BaseTransObject
        {
            // A cancelled worker returns here without calling `SetResult`.
            if (isWorkerCancel)
                return;

            try
            {
                // GET sends the parameter as a query string; POST, PUT and DELETE send it as a
                // JSON body. This overrides the `true` default set in the constructor. A null
                // parameter is passed on untouched.
                if (param != null)
                    param.IsQueryString = method == ServerData.CommandType.GET;

                ServerData serverData = new ServerData();
                T to;
                switch (method)
                {
                    case ServerData.CommandType.GET:
                        to = serverData.GetSyncCommand<T>(url, param);
                        break;
                    case ServerData.CommandType.POST:
                        to = serverData.PostSyncCommand<T>(url, param);
                        break;
                    case ServerData.CommandType.PUT:
                        to = serverData.PutSyncCommand<T>(url, param);
                        break;
                    // The default branch covers DELETE and any other `CommandType` value.
                    default:
                        to = serverData.DeleteSyncCommand<T>(url, param);
                        break;
                }

                // When `IsUnAuthenticate` reports an expired session, the same request is sent
                // again with the same parameter. The `return` keeps this call from setting a
                // second result after the nested call has set one.
                if (IsUnAuthenticate<T>(to))
                {
                    Request<T>(method, url, param);
                    return;
                }
                // The result carries the response's code, message and name, plus the whole
                // response object for the listener.
                SetResult(MakeResult(to.code, to.message, to.name, to));
            }
            catch (GOException goException)
            {
                // A `GOException` keeps the server's own code and message in the result.
                Logger.writeError("ChatWorker/Request url=" + url + ", GOException " + goException.Message);
                SetResult(MakeResult(goException.GoCode, goException.GoMessage, goException));
            }
            catch (Exception exception)
            {
                // Any other exception is reported as `ERR_C_WORKFLOW` with the generic workflow
                // message; only the URL and the exception message are logged.
                Logger.writeError("ChatWorker/Request url=" + url + ", Exception " + exception.Message);
                SetResult(MakeResult(GOExCode.ERR_C_WORKFLOW, Resources.MSG_ERR_WORKFLOW, exception));
            }
        }

        /// <summary>
        /// Two steps. First the file is uploaded to the shared `URL_CHAT_FILES` endpoint, not to
        /// the chat URL. Then the chat message is posted with the uploaded file's id as `attId`.
        /// </summary>
        private void SendFile(string url, ChatReqTO param, string filePath)
        {
            if (isWorkerCancel)
                return;

            // Blocks until the upload callback fires. The callback's object is either an
            // `UploadFileTO` or a `GOException`.
            object uploaded = WaitServerData(serverData =>
                serverData.UploadFile<UploadFileTO>(UrlManager.GetServerContext() + UrlManager.URL_CHAT_FILES, filePath, new UploadFileTO()));

            UploadFileTO uploadFileTO = uploaded as UploadFileTO;
            // The `as` cast is null for an exception result, so the session check runs only on a
            // real response. Re-authentication restarts the whole send, including the upload.
            if (uploadFileTO != null && IsUnAuthenticate<UploadFileTO>(uploadFileTO))
            {
                SendFile(url, param, filePath);
                return;
            }
            // On upload failure the message post is skipped; only the path is logged.
            if (!SuccessCheckProc(uploaded))
            {
                Logger.writeError("ChatWorker/SendFile upload fail, filePath=" + filePath);
                return;
            }

            // Links the message to the uploaded file, then sends it through `Request`, which sets
            // the worker's result.
            param.attId = uploadFileTO.data.id;
            Request<SendMessageTO>(ServerData.CommandType.POST, url, param);
        }

        private void DownloadFile(string url, string filePath)
        {
            if (isWorkerCancel)
                return;

            // Blocks until the download finishes. `ServerData` writes to `filePath`; the callback
            // object is a `DownloadFileTO` or a `GOException`.
            object downloaded = WaitServerData(serverData => serverData.DownloadFile<DownloadFileTO>(url, filePath, new DownloadFileTO()));
            DownloadFileTO downloadFileTO = downloaded as DownloadFileTO;
            // Same pattern as the upload: retry the download after re-authentication, and return
            // so that only the inner call continues.
            if (downloadFileTO != null && IsUnAuthenticate<DownloadFileTO>(downloadFileTO))
            {
                DownloadFile(url, filePath);
                return;
            }
            // `SetResult` is called only when `SuccessCheckProc` accepts the downloaded object.
            if (SuccessCheckProc(downloaded))
            {
                SetResult(MakeResult(downloadFileTO.code, downloadFileTO.message, downloadFileTO.name, downloadFileTO));
            }
        }

        /// <summary>
        /// ServerData 의 비동기 업로드/다운로드를 기다린다: 진행 상태는 CommandStatus 로 넘기고, 취소되면 ServerData 도 취소한다
        /// </summary>
        /// <returns>응답 TO 또는 GOException</returns>
        private object WaitServerData(Action<ServerData> start)
        {
            // `result` is captured by the completion callback, and `done` is set once that
            // callback runs. The callback may run on another thread.
            object result = null;
            ManualResetEvent done = new ManualResetEvent(false);
            ServerData serverData = new ServerData();
            serverData.delegateServerData += obj =>
            {
                result = obj;
                done.Set();
            };
            serverData.delegateServerDataStatus += status =>
            {
                try
                {
                    // `WaitOne(0)` only tests the event. Progress is forwarded with percent 0 and
                    // the status object, and only until completion is signalled.
                    if (!done.WaitOne(0))
                        ReportStatus(0, status);
                }
                catch (InvalidOperationException)
                {
                    // 이미 끝난 worker
                }
            };
            // Starts the transfer with the handlers already attached, so an early callback is not
            // missed.
            start(serverData);

            // Polls every 100 ms and calls `CancelCommand` on each pass while the worker is
            // cancelled. The loop ends only when `delegateServerData` is raised, including after a
            // cancel.
            while (!done.WaitOne(100))
            {
                if (isWorkerCancel)
                    serverData.CancelCommand();
            }
            // Returns whatever object the completion callback passed, unchanged.
            return result;
        }
    }
}
