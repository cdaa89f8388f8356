using System;
using agsXMPP;
using agsXMPP.protocol.client;
using GroupOffice.Chat.TransObject;
using GroupOffice.Common;
using GroupOffice.Util;

namespace GroupOffice.Service
{
    /// <summary>
    /// XMPP 채팅 서버 접속: 로그인 응답의 도메인/호스트(ApplicationCommonData.data.Xmpp)로 접속하고,
    /// presence 를 보내고, 받은 채팅 메시지와 presence 를 넘겨준다.
    /// (WPF 타입을 쓰지 않는다: UI 스레드로 넘기는 일은 받는 쪽이 한다)
    /// </summary>
    public class XmppService
    {
        private readonly string mUserName;
        private readonly XmppClientConnection mXmppCon;
        private bool mIsLogin;

        /// <summary>
        /// 접속 결과 (open 한 번에 한 번)
        /// </summary>
        public event XmppConnectionResultHandler OnXmppConnectionResult;

        /// <summary>
        /// 받은 채팅 메시지 (body 의 ChatMessageTO JSON). 연결의 수신 스레드에서 호출된다.
        /// </summary>
        public event Action<ChatMessageTO> OnChatMessage;

        /// <summary>
        /// 받은 presence. 연결의 수신 스레드에서 호출된다.
        /// </summary>
        public event Action<Presence> OnPresence;

        /// <param name="username">
        /// LoginWorker 가 넘기는 로그인 아이디 (로그에만 쓴다). 채팅 서버 계정은 사용자 seq 이므로
        /// open() 은 ApplicationCommonData.data.My.UserId 로 인증한다 (ChatMessageDispatcher 가 From.User 를 seq 로 읽는다).
        /// </param>
        public XmppService(string username)
        {
            mUserName = username;

            mXmppCon = new XmppClientConnection();
            mXmppCon.OnLogin += XmppCon_OnLogin;
            mXmppCon.OnAuthError += XmppCon_OnAuthError;
            mXmppCon.OnError += XmppCon_OnError;
            mXmppCon.OnClose += XmppCon_OnClose;
            mXmppCon.OnMessage += XmppCon_OnMessage;
            mXmppCon.OnPresence += XmppCon_OnPresence;
        }

        /// <summary>
        /// 접속 시작. 결과는 OnXmppConnectionResult 로 온다 (이미 접속 중이면 바로 ALEADY).
        /// </summary>
        public void open()
        {
            if (mXmppCon.XmppConnectionState != XmppConnectionState.Disconnected)
            {
                Logger.writeInfo("XmppService/open() already " + mXmppCon.XmppConnectionState);
                notifyConnectionResult(XmppConnectionResult.ALEADY);
                return;
            }

            // XmppHost 는 "host:port", 포트가 없으면 설정의 XmppPort
            string host = ApplicationCommonData.data.Xmpp.XmppHost;
            string port = ApplicationConfigData.GetConfig().GetXmppPort();
            int colon = host.LastIndexOf(':');
            if (colon >= 0)
            {
                port = host.Substring(colon + 1);
                host = host.Substring(0, colon);
            }

            string userSeq = ApplicationCommonData.data.My.UserId;

            mIsLogin = false;
            mXmppCon.Server = ApplicationCommonData.data.Xmpp.XmppDomain;
            mXmppCon.ConnectServer = host;
            mXmppCon.Port = int.Parse(port);
            mXmppCon.Username = userSeq;
            mXmppCon.Password = EncryptRule.encryptChatRule(userSeq);
            mXmppCon.Resource = ApplicationCommonData.data.Xmpp.Resource;

            Logger.writeInfo("XmppService/open() id=" + mUserName + ", user=" + userSeq + ", host=" + host + ":" + port + ", resource=" + mXmppCon.Resource);
            mXmppCon.Open();
        }

        public void close()
        {
            Logger.writeInfo("XmppService/close()");
            mXmppCon.Close();
        }

        public void sendPresence(Presence presence)
        {
            if (!mXmppCon.Authenticated)
            {
                Logger.writeWarn("XmppService/sendPresence() not authenticated, show=" + presence.Show);
                return;
            }
            mXmppCon.Send(presence);
        }

        /// <summary>
        /// 접속 결과 이벤트 구독 해제 (LoginWorker 가 결과를 받은 뒤 호출)
        /// </summary>
        public void ClearConnectionDelegate()
        {
            OnXmppConnectionResult = null;
        }

        private void notifyConnectionResult(XmppConnectionResult result)
        {
            XmppConnectionResultHandler handler = OnXmppConnectionResult;
            if (handler != null) handler(result);
        }

        private void XmppCon_OnLogin(object sender)
        {
            Logger.writeInfo("XmppService/OnLogin");
            mIsLogin = true;
            notifyConnectionResult(XmppConnectionResult.StartSession);
        }

        private void XmppCon_OnAuthError(object sender, string reason)
        {
            Logger.writeError("XmppService/OnAuthError " + reason);
            notifyConnectionResult(XmppConnectionResult.AuthError);
        }

        private void XmppCon_OnError(object sender, Exception ex)
        {
            Logger.writeError("XmppService/OnError login=" + mIsLogin + " " + ex.Message);
            if (!mIsLogin)
            {
                notifyConnectionResult(XmppConnectionResult.ConnectError);
            }
        }

        private void XmppCon_OnClose(object sender)
        {
            Logger.writeInfo("XmppService/OnClose");
            mIsLogin = false;
        }

        // 수신 스레드에서 호출된다: 받는 쪽의 예외가 연결을 끊지 않도록 여기서 잡는다.
        private void XmppCon_OnMessage(object sender, Message msg)
        {
            try
            {
                ChatMessageTO cmto = BaseTransObject.DeserializeJson<ChatMessageTO>(msg.Body);
                // App.GetXmppService 가 OnChatMessage 를 UI 스레드의 ChatMessageDispatcher.dispatchChatMessageTO 로 넘긴다
                Action<ChatMessageTO> handler = OnChatMessage;
                if (handler != null) handler(cmto);
            }
            catch (Exception e)
            {
                Logger.writeError("XmppService/OnMessage Exception " + e.Message);
            }
        }

        private void XmppCon_OnPresence(object sender, Presence pres)
        {
            try
            {
                // App.GetXmppService 가 OnPresence 를 UI 스레드의 ChatMessageDispatcher.dispatchPresence 로 넘긴다
                Action<Presence> handler = OnPresence;
                if (handler != null) handler(pres);
            }
            catch (Exception e)
            {
                Logger.writeError("XmppService/OnPresence Exception " + e.Message);
            }
        }
    }
}
