/*
 * Routes chat messages and presence updates received over XMPP to the UI and the user-state
 * models. dispatchChatMessageTO first marks the sender's device as connected, then branches on
 * type. CONFIRM updates an already open chat window and the recent-chat page. CHAT opens or
 * updates a ChatWindow and, depending on build and user settings, fires tray, taskbar, recent-chat
 * and sound notices. PRESENCE goes to the matching room window. dispatchPresence turns an agsXMPP
 * Presence into an XmppPresenceTO and updates the per-device connection tables of every user entry
 * that shares the sender's RepId.
 */
using System;
using System.Collections;
using System.Media;
using System.Windows;
using GroupOffice.Chat;
using GroupOffice.Chat.TransObject;
using GroupOffice.Common;
using GroupOffice.Define;
using GroupOffice.Main;
using GroupOffice.Organization.Model;
using GroupOffice.Service.TransObject;
using GroupOffice.Util;
using agsXMPP.protocol.client;
using agsXMPP.protocol.iq.disco;
using System.Collections.Generic;
using GroupOffice.Properties;

namespace GroupOffice.Service
{
    /// <summary>
    /// ChatMessage Dispatcher :
    /// xmppService에서 수신한 ChatMessage 처리.
    /// </summary>
    public class ChatMessageDispatcher
    {

        #region 트레이시 메세지 이벤트 등록

        public delegate void SystemTrayMessage( SystemTrayMessageTO stto );

        /// <summary>
        /// The empty starting delegate lets notifyTaskBar raise this event even when nobody
        /// subscribed to XmppService_OnSystemTryMessage.
        /// </summary>
        private event SystemTrayMessage systemTrayMessageHandler = delegate( SystemTrayMessageTO stto )
        {
        };

        public event SystemTrayMessage XmppService_OnSystemTryMessage
        {
            add { systemTrayMessageHandler += value; }
            remove { systemTrayMessageHandler -= value; }
        }

        #endregion

        /// <summary>
        /// Builds the key (chatType, chatSeq, userId) used to look up or create a ChatWindow, plus
        /// the sender details shown in it. Subtype is upper-cased before it is compared with the
        /// SUBTYPE constants.
        /// </summary>
        private ChatWindowArg GetChatWindowArg(ChatMessageTO cmto)
        {
            
            ChatWindowArg cwa = null;

            if ( cmto.subtype.ToUpper().Equals( ChatMessageTO.SUBTYPE_SINGLE ) )
            {
                cwa = new ChatWindowArg();
                // When ExistGroupInUser holds for the sender, the chat is keyed by toSeq and the
                // sender becomes userId. Otherwise the chat is keyed by the sender, and userId is
                // senderSeq for type "confirm" (exact lowercase match) or toSeq for every other
                // type.
                if( ApplicationCommonData.data.GroupCompany.ExistGroupInUser( cmto.from.userSeq ) )
                {
                    cwa.chatSeq = cmto.toSeq;
                    cwa.userId = cmto.from.userSeq;
                } else {
                    cwa.chatSeq = cmto.from.userSeq;
                    cwa.userId = ("confirm".Equals(cmto.type) ? cmto.senderSeq : cmto.toSeq);
                }
                cwa.chatType = ChatType.single;
            }
            else if (cmto.subtype.ToUpper().Equals(ChatMessageTO.SUBTYPE_GROUP))
            {
                cwa = new ChatWindowArg();
                cwa.chatSeq = cmto.toSeq;
                cwa.chatType = ChatType.room;
            }
            else if (cmto.subtype.ToUpper().Equals(ChatMessageTO.SUBTYPE_PUBSUB))
            {
                // Pubsub arguments also carry the sender seq and the whole message. userId comes
                // from the sender's company entry, or is empty when GetCompanyInfo finds none.
                cwa = new ChatPubsubRecvArg();
                cwa.chatSeq = cmto.toSeq;
                cwa.chatType = ChatType.pubsub;

                CompanyInfo comp = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(cmto.from.companyId);
                if ( comp != null )
                {
                    cwa.userId = comp.UserId;
                }
                else
                {
                    cwa.userId = "";
                }

                ((ChatPubsubRecvArg)cwa).pubsubUserSeq = cmto.from.userSeq;
                ((ChatPubsubRecvArg)cwa).chatMessage = cmto;
            }
            
            // These sender fields are filled for every subtype after the branch-specific ones.
            cwa.openType = ChatWindow.ChatWindowOpenType.EVENT;
            cwa.thumbNailPath = cmto.from.userImg;
            
            //20.1.0 용어변경 -> .Name 말고 .ToString() 추가
            cwa.name = cmto.from.userName.ToString();
            cwa.jobTitle = cmto.from.userPosition;

            return cwa;
        }

        /// <summary>
        /// ChatMessage dispatcher
        /// </summary>
        /// <param name="cmto"></param>
        public void dispatchChatMessageTO(ChatMessageTO cmto)
        {
            // Runs before the type check, so every message of any type can mark the sender's
            // device as online.
            checkUserConnectedFromChatMessage(cmto);

            string type = cmto.type.ToUpper();

            //공유의 내용이 있는경우는 새로운 창 열고 처리하도록 하기위해
            if (ChatMessageTO.TYPE_CONFIRM.Equals(type))
            {
                // A confirm is applied only to a window that is already open. None is created
                // here.
                ChatWindowArg cwa = GetChatWindowArg(cmto);
                ChatWindow cw = ChatWindowManager.GetChatWindow(cwa.chatType, cwa.chatSeq, cwa.userId);

                if ((cw == null) || (ApplicationCommonData.data.GroupCompany.ExistGroupInUser(cmto.from.userSeq)))
                {   // 자신이 보낸 메시지는 처리 하지 않음
                    return;
                }

                cw.ChatMessageEvent(cmto);

                // True when the window is not active; this flags the recent-chat entry as new.
                Boolean showAbleState = cw.IsActive == false;

                notifyRecentChatContent(cmto, showAbleState);
                // The page key is subtype followed by toSeq, so subtype "group" with toSeq "77"
                // gives "group77".
                ChatEventHandler.Instance().notyReflashRecentChatPage(cmto.subtype + cmto.toSeq);

                TaskBarNotiEventHandler.Instance().MyNewUpdateEvent(null);
            } 
            else 
            {
                // 받은 메시지 ( A -> B ) : type = chat, from = A, to = B //
                // 보낸 메시지 ( A -> B ) : type = chat, from = B, to = A //

                if (ChatMessageTO.TYPE_CHAT.Equals(type)) //공유,멀티기기동기화등 제외 오류처리
                {   
                    ChatWindowArg cwa = GetChatWindowArg(cmto);
                    ChatWindow cw = ChatWindowManager.GetChatWindow(cwa.chatType, cwa.chatSeq, cwa.userId);

                    // 1 첫메시지 //
                    if (cw == null)
                    {
                        // 단체 공지 : usePush false -> 기록만 남김 //
                        if (cmto.usePush.Equals("false") || cmto.from.userSeq == ApplicationCommonData.data.My.UserId)
                        {   // 자신이 보낸 메시지의 응답이 온 경우 : 기록만 남김 //
                            notifyRecentChatContent(cmto, false); // 최근 대화 처리
                            return;
                        }

                        // a. InstanceCreator //
                        cw = new ChatWindow();
                        // The window receives the key built by GetChatWindowArg before it is first
                        // shown.
                        cw.SetBaseWindowParam(cwa);

                        // b. Activate --> true //
                        // 새창 (필수) //
                        if (BuildConfig.GetConfig().IsAlwaysChatActiveOpen() && ApplicationConfigData.GetConfig().GetAutoChatWindowFlag())
                        {   // 최초 창 열 시 : 새창으로 조회 되도록 설정. //
                            showChatWindowForce(cw);
                        }
                        else
                        {
                            showChatWindow(cw);
                        }

                        // x. TaskBar + 새 메시지 //
                        notifyTaskBar(cmto);

                        // y. 최근 대화 내역 저장 + 새 메시지 //
                        notifyRecentChatContent(cmto, false); // 최근 대화 처리

                        // z. 알림 소리 재생 //
                        playChatAlimSound();
                    }
                    // 2 기존메시지 //
                    else
                    {
                        // a. Chat Message 추가 //
                        cw.ChatMessageEvent(cmto);

                        // With the build flag on, the sound plays for every message and the tray
                        // notice fires only while the window is inactive. With it off, no tray
                        // notice is sent and the sound plays only for an inactive window. The
                        // IsActive checks run after any forced show.
                        if (BuildConfig.GetConfig().IsAlwaysChatActiveOpen())
                        {
                            // b. Activate --> true //
                           if(ApplicationConfigData.GetConfig().GetAutoChatWindowFlag())
                            {
                               showChatWindowForce(cw);
                            }

                           if (cw.IsActive == false)
                           {
                               // x. TaskBar + 새 메시지 //
                               notifyTaskBar(cmto);
                           }

                            // y. 최근 대화 내역 저장 + 새 메시지 //
                            notifyRecentChatContent(cmto, cw.IsActive == false); // 최근 대화 처리

                            // z. 알림 소리 재생 //
                            playChatAlimSound();
                        }
                        else
                        {
                            // y. 최근 대화 내역 저장 + 새 메시지 //
                            notifyRecentChatContent(cmto, cw.IsActive == false); // 최근 대화 처리

                            // z. 알림 소리 재생 //
                            if (cw.IsActive == false)
                            {
                                playChatAlimSound();
                            }
                        }
                    }
                }
                else if (ChatMessageTO.TYPE_PRESENCE.Equals(type))
                {
                    // Presence is delivered only to a room window, using toSeq as both the chat
                    // seq and the user id.
                    ChatWindow cw = ChatWindowManager.GetChatWindow(ChatType.room, cmto.toSeq, cmto.toSeq);
                    //20.7.0 : NullReferenceException
                    if( cw != null )
                    {
                        cw.ChatPresenceEnvent(cmto);
                    }
                }
            }
        }

        private void playChatAlimSound()
        {
            if (ApplicationConfigData.GetConfig().GetAlimSoundFlag())
            {
                ControlUtil.PlayAlimSound();
            }
        }

        /// <summary>
        /// Restores, shows and activates the window. Switching Topmost on and then off lifts it
        /// above other windows without leaving it always on top. A window that is already topmost
        /// skips the switch, so its setting is kept.
        /// </summary>
        private void showChatWindowForce(ChatWindow cw)
        {
            cw.WindowState = WindowState.Normal;
            cw.Show();
            cw.Visibility = Visibility.Visible; // 20.4.1 : 접속기기 (Hide) 표시가 안 되어서, 삭제하지 않고 구현하기 위해 추가함 //
            cw.Activate();
            if (cw.Topmost == false)
            {   // 새창 포커스 문제 해결본 //
                cw.Topmost = true;
                cw.Topmost = false;
            }
            cw.Focus();
        }

        private void showChatWindow(ChatWindow cw)
        {
            // Does not restore, activate or focus, so a minimized or background window stays that
            // way.
            cw.Show();
            cw.Visibility = Visibility.Visible; // 20.4.1 : 접속기기 (Hide) 표시가 안 되어서, 삭제하지 않고 구현하기 위해 추가함 //
        }

        private void notifyTaskBar(ChatMessageTO cmto)
        {
            SystemTrayMessageTO stto = new SystemTrayMessageTO();
            stto.Title = ControlUtil.GetAppTitleString();          
            // The text is the sender name, the localized from-message label, a line break and the
            // message body.
            stto.Message = cmto.from.userName + " " + Resources.LAB_FROM_MESSAGE + "\n " + cmto.message;

            // Tray subscribers are notified first, then the taskbar handler receives the original
            // message.
            systemTrayMessageHandler( stto );

            TaskBarNotiEventHandler.Instance().NotyNotiEvent(cmto);
        }

        /// <summary>
        /// Only CHAT-type messages reach the recent-chat list. The chat key follows
        /// GetChatWindowArg: for single chats it is toSeq or the sender, depending on
        /// ExistGroupInUser, and for group chats it is toSeq. Any other subtype passes a null
        /// chatSeq with ChatType.single.
        /// </summary>
        private void notifyRecentChatContent(ChatMessageTO cmto, Boolean isNew)
        {
            if (cmto.type.ToUpper().Equals(ChatMessageTO.TYPE_CHAT))
            {
                string chatSeq = null;
                ChatType chatType = ChatType.single;

                if (cmto.subtype.ToUpper().Equals(ChatMessageTO.SUBTYPE_SINGLE))
                {
                    if (ApplicationCommonData.data.GroupCompany.ExistGroupInUser(cmto.from.userSeq))
                    {
                        chatSeq = cmto.toSeq;
                    }
                    else
                    {
                        chatSeq = cmto.from.userSeq;
                    }
                    chatType = ChatType.single;
                }
                else if (cmto.subtype.ToUpper().Equals(ChatMessageTO.SUBTYPE_GROUP))
                {
                    chatSeq = cmto.toSeq;
                    chatType = ChatType.room;
                }

                ChatEventHandler.Instance().notyChatContent(chatType, chatSeq, cmto.message, isNew);
            }
        }

        #region <!--다중 접속자 표시 :: Presence를 이용하지 않고 chatMessage를 이용-->

        /// <summary>
        /// Treats any incoming message as proof that the sender's device is online. For each entry
        /// returned by GetRepUsers, a PC or mobile resource is added only while that device flag is
        /// still Offline, so later messages do not add it again. Web resources change nothing.
        /// Errors, such as Hashtable.Add with a key already present, are logged and swallowed, and
        /// the remaining entries are then skipped.
        /// </summary>
        private void checkUserConnectedFromChatMessage(ChatMessageTO cmto)
        {
            try
            {
                XmppPresenceTO xpto = convertChatMessageToXmppPresenceTO(cmto);

                foreach (UserInfoModel uim in UsersInfoMap.Instance().GetRepUsers(xpto.UserSeq))
                {
                    if (xpto.Device == XmppDeviceType.PC)
                    {
                        if(uim.PcConnectFlag == XmppPresenceType.Offline)
                        {
                            uim.PCConnectDevices.Add(xpto.DeviceResource, xpto.Status);
                            uim.PcConnectFlag = xpto.Status;
                            uim.InvalidateProperty("PCConnectDevices");
                        }
                    }
                    else if (xpto.Device == XmppDeviceType.Mobile)
                    {
                        // A message without a resource is classified Mobile by the converter and
                        // is skipped by this null check.
                        if (uim.MobileConnectFlag == XmppPresenceType.Offline && xpto.DeviceResource != null)
                        {
                            uim.MobileConnectDevices.Add(xpto.DeviceResource, xpto.Status);
                            uim.MobileConnectFlag = xpto.Status;
                            uim.InvalidateProperty("MobileConnectDevices");
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeError(new string[] { "ChatMessageDispatcher>checkUserConnectedFromChatMessage ex=" + ex.Message });
            }
        }

        /// <summary>
        /// Always yields Online. The resource text picks the device: a resource containing "_pc_"
        /// gives PC, one containing "_web_" gives Web, and anything else, including null, gives
        /// Mobile. For example, "u1_pc_a" yields PC.
        /// </summary>
        private XmppPresenceTO convertChatMessageToXmppPresenceTO(ChatMessageTO cmto)
        {
            XmppPresenceTO xpto = new XmppPresenceTO();
            xpto.UserSeq = cmto.from.userSeq;

            xpto.Status = XmppPresenceType.Online;
            xpto.DeviceResource = cmto.resource;
            if (cmto.resource != null && cmto.resource.Contains("_pc_"))
            {
                xpto.Device = XmppDeviceType.PC;
            }
            else if (cmto.resource != null && cmto.resource.Contains("_web_"))
            {
                xpto.Device = XmppDeviceType.Web;
            }
            else
            {
                xpto.Device = XmppDeviceType.Mobile;
            }
            return xpto;
        }

        /// <summary>
        /// An available presence with Show set to away gives Away, any other available presence
        /// gives Online, and every other type gives Offline. Unlike the message converter, a null
        /// resource gives Device All, which changeUserConnected ignores.
        /// </summary>
        private XmppPresenceTO convertPresenceToXmppPresenceTO(Presence pre)
        {
            XmppPresenceTO xpto = new XmppPresenceTO();
            xpto.UserSeq = pre.From.User;
            if (pre.Type == PresenceType.available)
            {
                if (pre.Show == ShowType.away)
                {
                    xpto.Status = XmppPresenceType.Away;
                }
                else
                {
                    xpto.Status = XmppPresenceType.Online;
                }
            }
            else
            {
                xpto.Status = XmppPresenceType.Offline;
            }

            if (pre.From.Resource != null)
            {
                xpto.DeviceResource = pre.From.Resource;
                if (pre.From.Resource.Contains("_pc_"))
                {
                    xpto.Device = XmppDeviceType.PC;
                }
                else if (pre.From.Resource.Contains("_web_"))
                {
                    xpto.Device = XmppDeviceType.Web;
                }
                else
                {
                    xpto.Device = XmppDeviceType.Mobile;
                }
            }
            else
            {
                xpto.Device = XmppDeviceType.All;
            }
            return xpto;
        }

        #endregion <!--다중 접속자 표시 :: Presence를 이용하지 않고 chatMessage를 이용-->

        #region <!--다중 접속자 표시 :: Presence를 이용-->
        /// <summary>
        /// Xmpp Presence Statuss dispatcher
        /// </summary>
        /// <param name="pre"></param>
        public void dispatchPresence(Presence pre)
        {
            // Looks up the sender's entry by user seq. The change is then applied to every entry
            // in usersInfoMap that has the same RepId, so all records linked to that RepId move
            // together. An unknown sender is only logged as a warning.
            XmppPresenceTO xpto = convertPresenceToXmppPresenceTO(pre);
            UserInfoModel uim = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[xpto.UserSeq];
            if (uim != null) //부재자 전환을 알림을 받지 않기위해 1.3과 7 resource 정보를 추가하여 구분한다. //
            {   // 기존에 쿼리를 manage 에서 조회해서 userid에 대하 멀티 장비 전체를 만들었지만, 수신받은 정보로 임시 처리 //
                string repSeq = uim.RepId;
                foreach (DictionaryEntry dic in UsersInfoMap.Instance().usersInfoMap)
                {
                    UserInfoModel iuim = (UserInfoModel)dic.Value;
                    if (repSeq.Equals(iuim.RepId))
                    {
                        changeUserConnected(xpto, iuim); // 전체 장비 임시 처리 //
                    }
                }
            } else {
                Logger.writeWarn( new String[] { "ChatMessageDispatch/dispatchPresence not UserInfo UserSeq=" + xpto.UserSeq});
            }
        }

        private void changeUserConnected(XmppPresenceTO presenceTO, UserInfoModel uim)
        {
            // Only PC and Mobile are tracked. Web and All presences leave the entry unchanged.
            if (presenceTO.Device == XmppDeviceType.PC)
            {
                uim.PcConnectFlag = checkDeviceConnected(presenceTO.Status, uim.PCConnectDevices, presenceTO.DeviceResource, uim.PcConnectFlag);
                uim.InvalidateProperty("PCConnectDevices");
            }
            else if (presenceTO.Device == XmppDeviceType.Mobile)
            {
                uim.MobileConnectFlag = checkDeviceConnected(presenceTO.Status, uim.MobileConnectDevices, presenceTO.DeviceResource, uim.MobileConnectFlag);
                uim.InvalidateProperty("MobileConnectDevices");
            }
        }

        /// <summary>
        /// Keeps a per-device-kind table of resource to status and returns the flag to store.
        /// Online or Away inserts or overwrites the resource and returns that status. Any other
        /// status removes the resource, and that status is returned only if the table is then
        /// empty; otherwise currentStatus is kept. For example, with pc1 and pc2 online, Offline
        /// from pc1 returns Online, and a later Offline from pc2 returns Offline. A null resource
        /// makes the Hashtable throw, so currentStatus is returned.
        /// </summary>
        private XmppPresenceType checkDeviceConnected(XmppPresenceType status, Hashtable devices, string resource, XmppPresenceType currentStatus)
        {
            try
            {
                if (status == XmppPresenceType.Online || status == XmppPresenceType.Away)
                {
                    if (devices[resource] == null)
                    {
                        devices.Add(resource, status);
                    }
                    else
                    {
                        devices[resource] = status;
                    }
                    return status;
                }
                else
                {
                    devices.Remove(resource);
                    if (devices.Count == 0)
                    {
                        return status;
                    }
                    else
                    {
                        // 다른 디바이스가 온라인이면 리턴되지 않도록한다.
                        return currentStatus;
                    }
                }
            }
            catch (Exception ex)
            {
                Logger.writeError(new string[] { "ChatMessageDispatcher/checkDeviceConnected Exception " + ex.Message + ", status=" + status + ", devices=" + devices + ", resource=" + resource + ", currentStatus=" + currentStatus });
                return currentStatus;
            }
        }
        #endregion <!--다중 접속자 표시 :: Presence를 이용-->
    }
}
