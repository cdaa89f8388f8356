/*
 * Sends read receipts for a chat window to the server through ChatWorker. Receipts go out only
 * while the window's chat seq is set. A message id is not sent again right after itself, and a
 * numeric id is skipped when it is at or below the highest numeric id already sent. The window
 * supplies the chat type, chat seq and user seq for each request.
 */
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Util;

namespace GroupOffice.Chat
{
    /// <summary>
    /// 채팅창에서 읽은 메시지를 서버에 알린다 (messageId 까지 읽음, ChatWorker.ConfirmCommand)
    /// </summary>
    public class ConfirmMgt
    {
        private readonly ChatWindow parent;
        /// <summary>
        /// Last id sent, numeric or not. For a non-numeric id this is the only repeat check, and it
        /// catches only the same id sent twice in a row.
        /// </summary>
        private string lastConfirmedId;
        /// <summary>
        /// Highest numeric id sent so far. It starts at 0, so numeric ids of 0 or below are never
        /// sent. Example: after 105 is sent, 104 and 105 return early and 106 goes out.
        /// </summary>
        private long lastConfirmed;

        public ConfirmMgt(ChatWindow window)
        {
            this.parent = window;
        }

        /// <summary>
        /// 이미 알린 것보다 앞선 messageId 는 다시 알리지 않는다
        /// </summary>
        public void confirmChatMessage(string messageId)
        {
            long id;
            bool numeric = long.TryParse(messageId, out id);
            if (StringUtil.isEmpty(parent.mDataCtx.ChatSeq) || StringUtil.isEmpty(messageId) || messageId.Equals(lastConfirmedId) || (numeric && id <= lastConfirmed))
                return;
            // Recorded before the request goes out, so a failed confirm is only logged and a later
            // call for the same id is skipped.
            lastConfirmedId = messageId;
            if (numeric)
                lastConfirmed = id;

            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                if (!GOExCode.SUCCESS.Equals(result.code))
                    Logger.writeError("ConfirmMgt/confirmChatMessage messageId=" + messageId + ", code=" + result.code + ", message=" + result.message);
            };
            worker.ConfirmCommand(parent.mDataCtx.mChatType, parent.mDataCtx.ChatSeq, parent.GetChatUserSeq(), messageId);
        }
    }
}
