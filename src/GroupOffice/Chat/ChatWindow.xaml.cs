/*
 * Drives one chat window for one-to-one chats, multi-member rooms and pubsub notices.
 * OnBaseWindowParams picks an initializer by argument type, which fills mDataCtx (the binding
 * source), hides controls a chat type does not use and restores a saved topmost flag. The Loaded
 * handler then builds the header and loads history or the member list. Outgoing text, emoticons,
 * files and captures go to SendMessageManager together with chatUserSeq. Incoming messages and
 * presence lines arrive through ChatMessageEvent and ChatPresenceEnvent and are passed to
 * chatHistoryController and ChatMemberManager. A room opened before it exists on the server has an
 * empty ChatSeq until UpdateCreateRoomChatWindow sets it, and several actions check for that.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Windows.Data;
using HtmlAgilityPack;
using System.Linq;
using GroupOffice.Util;
using GroupOffice.Common;
using GroupOffice.Common.Control;
using GroupOffice.Common.Server;
using GroupOffice.Common.Sqlite;
using GroupOffice.Organization.Data;
using GroupOffice.Organization.Convert;
using GroupOffice.Member;
using GroupOffice.Member.Model;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.Main;
using GroupOffice.Chat.Worker;
using GroupOffice.Chat.Controller;
using GroupOffice.Chat.Model;
using GroupOffice.Chat.TransObject;
using GroupOffice.Organization.Model;
using GroupOffice.AttachFile;
using GroupOffice.Common.BaseWindow;
using System.Diagnostics;
using System.Windows.Threading;
using GroupOffice.attchFile;
using GroupOffice.ImageViewer;
using GroupOffice.ImageViewer.Entity;
using GroupOffice.Chat.Data;
using System.ComponentModel;
using System.Data;
using Point = System.Windows.Point;

namespace GroupOffice.Chat
{
    /// <summary>
    /// ChatWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class ChatWindow : BaseWindow
    {
        /// <summary>
        /// Records how the window was opened. EVENT windows follow the auto-open setting and flash.
        /// USER windows open in normal state and take activation and focus once their content is
        /// rendered.
        /// </summary>
        public enum ChatWindowOpenType
        {
            EVENT,
            USER
        }

        /// <summary>
        /// Passed as the second argument to Flash for EVENT opens and for chat messages that arrive
        /// while the window is inactive; Window_Activated passes 0 when it stops flashing.
        /// </summary>
        public const int BETEWEEN_PARENTWINDOW_CAHTWINDOW = 10;
        /// <summary>
        /// Width and MinWidth that InitializeChatWinSize gives one-to-one and pubsub windows when
        /// no saved size is restored.
        /// </summary>
        public const int SINGLE_WINDOW_WIDTH = 300;
        /// <summary>
        /// Width and MinWidth for room windows. The value is larger than the single layout so the
        /// member column fits beside the history.
        /// </summary>
        public const int MULTI_WINDOW_WIDTH = 440;
        /// <summary>
        /// Width of the member column in rooms; UserImage_MouseDown switches the column between 0
        /// and this value.
        /// </summary>
        public const int MEMBER_LAYOUT_DEFAULT_WIDTH = 130;

        /// <summary>
        /// Set for EVENT opens only; BaseWindow_Loaded flashes the window when it is true.
        /// </summary>
        private bool flashFlag = false;

        /**
         * ChatWindowDataContext 는 datacontext로 Binding 되므로, 해당 class 에서 notify 되어야 한다.
         */
        public ChatWindowDataContext mDataCtx = new ChatWindowDataContext();

        /// <summary>
        /// These helpers are created in the constructor with this window as owner, so they exist
        /// before any initializer or handler runs.
        /// </summary>
        public ChatHistoryController chatHistoryController;
        public SendMessageMgt SendMessageManager;
        public ChatMemberMgt ChatMemberManager;
        public ConfirmMgt ConfirmManager;
        /// <summary>
        /// Stays null until SetOnTitleButton creates it. The InitTopMost callback,
        /// SetLeaveChatWindow and SetLiveChatWindow all call into it.
        /// </summary>
        public ChatContextMenuMgt ChatContextMenuManager;
        private ChatHistorySearchController chatHistorySearchController;

        private ChatWindowOpenType mOpenType;

        /// <summary>
        /// Fallback header values taken from the open argument. SetHeaderUserInfo shows them when
        /// the user map has no entry for the chat partner.
        /// </summary>
        private string name;
        private string thumbNailPath;
        private string jobTitle;

        /// <summary>
        /// User id sent with every send, download, history and room request. An empty value means
        /// it is not known yet: initChatContent then skips history for rooms, and SetCompanyName
        /// fills it once and loads the history.
        /// </summary>
        private String chatUserSeq = string.Empty;
        private string chatCompanyName;
        /// <summary>
        /// Set by OnRestoreWindowSize. When true, InitializeChatWinSize keeps the restored size
        /// instead of forcing the default widths.
        /// </summary>
        private bool isRestoreWindowSize;

        /// <summary>
        /// Title-bar menu button built from the TitleButton resource in SetOnTitleButton;
        /// TitleButton_Click opens its ContextMenu below it.
        /// </summary>
        public Button _ChatContextMenuButton;

        /// <summary>
        /// Bubble viewers that are resized on every content grid size change.
        /// ContentsGridSizeChanged casts each entry to RichTextViewer, so only that type may be
        /// added.
        /// </summary>
        public List<object> bubbleRichTextViewers = new List<object>();

        /// <summary>
        /// Set by SetLeaveChatWindow and cleared by SetLiveChatWindow. While it is set, dropping a
        /// single person onto the message box does not invite that person.
        /// </summary>
        public bool IsLeaveRoom;

        /// <summary>
        /// Found in SetOnTitleLeft. SetCompanyName writes to it, so the title has to be built
        /// first.
        /// </summary>
        private TextBlock companyNameTextBlock;

        /// <summary>
        /// Follows focus through Window_Activated and BaseWindow_Deactivated. ChatMessageEvent
        /// reads it to decide whether to flash and whether to confirm a message now or defer the
        /// confirm.
        /// </summary>
        private bool isWindowActivated;

        /// <summary>
        /// Creates the controllers that take this window as owner. The chat identity and type are
        /// not known here; they arrive later through OnBaseWindowParams.
        /// </summary>
        public ChatWindow()
        {
            InitializeComponent();

            this.chatHistoryController = new ChatHistoryController(this);
            this.SendMessageManager = new SendMessageMgt(this);
            this.ChatMemberManager = new ChatMemberMgt(this);
            this.ConfirmManager = new ConfirmMgt(this);
            this.chatHistorySearchController = new ChatHistorySearchController(this);
        }

        /**
         * Arg의 Type에 따른 분기처리
         */

        protected override void OnBaseWindowParams(object arg)
        {
            // Uses an exact type comparison, so an argument of a derived type matches no branch
            // and only reaches the base call. ChatWindowArg and ChatPubsubRecvArg register the
            // window identity from chat type, chat seq and user id before initializing.
            // ChatNewWindowArg has no chat seq yet, so its initializer sets Tag itself.
            if (arg.GetType() == typeof(ChatWindowArg))
            {
                ChatWindowArg chatArg = arg as ChatWindowArg;
                SetWindowIdentityValue(this.GetType(), ChatWindowManager.GetChatWindowUniqueName(chatArg.chatType, chatArg.chatSeq, chatArg.userId));
                initializeWindow(chatArg);
            }
            else if (arg.GetType() == typeof(ChatNewWindowArg))
            {
                initializeWindow(arg as ChatNewWindowArg);
            }
            else if (arg.GetType() == typeof(ChatPubsubRecvArg))
            {
                ChatPubsubRecvArg chatArg = arg as ChatPubsubRecvArg;
                SetWindowIdentityValue(this.GetType(), ChatWindowManager.GetChatWindowUniqueName(chatArg.chatType, chatArg.chatSeq, chatArg.userId));
                initializeWindow(chatArg);
            }

            base.OnBaseWindowParams(arg);

        }

        /// <summary>
        /// Fills the data context for an existing conversation. InitTopMost reads Tag.ToString(),
        /// so Tag must be non-null when this runs.
        /// </summary>
        private void initializeWindow(ChatWindowArg chatArg)
        {
            InitTopMost();
            mDataCtx.ChatSeq = chatArg.chatSeq;
            mDataCtx.mChatType = chatArg.chatType;
            mDataCtx.PubsubUserSeq = chatArg.pubsubUserSeq;

            if (chatArg.chatType == ChatType.single)
            {
                // A one-to-one chat uses the partner's seq as ChatSeq, so the same value keys both
                // the user map and the header. The thumbnail argument is a server-relative path
                // appended to the default server URL.
                mDataCtx.UserInfo = UsersInfoMap.Instance().usersInfoMap[mDataCtx.ChatSeq] as UserInfoModel;

                name = chatArg.name;
                jobTitle = chatArg.jobTitle;
                thumbNailPath = UrlManager.getDefaultServerURL() + chatArg.thumbNailPath;
                chatUserSeq = chatArg.userId;
                chatCompanyName = ApplicationCommonData.data.GroupCompany.GetUserInCompanyInfo(chatArg.userId).CompanyName;
            }
            else if (chatArg.chatType == ChatType.pubsub)
            {
                // Pubsub chats are read-only notices. Connection info, attach buttons, alarm
                // setting, bottom menu, send box and splitter are hidden. The input row's minimum
                // height drops to 0 so the row can collapse. The pubsub icon and a plain bottom
                // background are shown.
                ConnectInfoLayout.Visibility = Visibility.Collapsed;
                attachImageBtn.Visibility = Visibility.Collapsed;
                attachFileBtn.Visibility = Visibility.Collapsed;
                alimSettingBtn.Visibility = Visibility.Collapsed;

                _MainFrame.RowDefinitions[3].MinHeight = 0;
                BottomMenu.Visibility = Visibility.Collapsed;
                _SendBox.Visibility = Visibility.Collapsed;
                _SendGridSplitter.Visibility = Visibility.Collapsed;
                Pubsub_icon.Visibility = Visibility.Visible;
                ChatWin.BottomBackground = new BrushConverter().ConvertFrom("#F1F1F1") as Brush;
                _Bottom_boder.Visibility = Visibility.Visible;

                // The pubsub header shows the publishing user, looked up by PubsubUserSeq rather
                // than ChatSeq.
                mDataCtx.UserInfo = UsersInfoMap.Instance().usersInfoMap[mDataCtx.PubsubUserSeq] as UserInfoModel;
                name = chatArg.name;
                jobTitle = chatArg.jobTitle;
                thumbNailPath = UrlManager.getDefaultServerURL() + chatArg.thumbNailPath;
                chatUserSeq = chatArg.userId;
                chatCompanyName = ApplicationCommonData.data.GroupCompany.GetUserInCompanyInfo(chatArg.userId).CompanyName;
            }
            else
            {
                // Rooms show no single-user connection info. chatUserSeq stays empty when the
                // argument carries no user id, which defers history loading.
                ConnectInfoLayout.Visibility = Visibility.Collapsed;
                if (chatArg.userId != null && !chatArg.userId.Equals(""))
                {
                    chatUserSeq = chatArg.userId;
                }
            }

            mOpenType = chatArg.openType;

            // EVENT opens start minimized unless the auto-open setting is on. They flash in both
            // cases, so a message that arrives in the background is noticed.
            if (mOpenType == ChatWindowOpenType.EVENT)
            {
                if (ApplicationConfigData.GetConfig().GetAutoChatWindowFlag())
                {
                    WindowState = WindowState.Normal;
                }
                else
                {
                    WindowState = WindowState.Minimized;
                }
                flashFlag = true;
            }
            else
            {
                flashFlag = false;
                WindowState = WindowState.Normal;
            }

            // With an opener the window is placed beside it; without one, default placement
            // applies.
            if (chatArg.parent != null)
            {
                ChatWinodwPositionHelper.SetChatWindowBesideParentWindow(chatArg.parent, this);
            }

            // The binding source is set last so bound controls pick up the filled values. Size and
            // location changes both move an open emoticon window along with this one.
            this.DataContext = this.mDataCtx;
            this.SizeChanged += Window_LocationChanged;
            this.LocationChanged += Window_LocationChanged;

        }

        /**
         * 채팅방을 만들기 위한 초기화 할때 쓰이는 것이다.
         */
        public void initializeWindow(ChatNewWindowArg arg)
        {
            // Prepares a window for a chat that does not yet exist on the server, so ChatSeq stays
            // empty for rooms. More than one member makes a room: the members get their user info
            // attached and are kept as pre-chat members. Exactly one member makes a one-to-one
            // chat keyed by that member. The list must hold at least one item.
            mOpenType = ChatWindowOpenType.USER;

            if (arg.members.items.Count > 1)
            {
                mDataCtx.mChatType = ChatType.room;
                foreach (ChatMemberModelItem m in arg.members.items)
                {
                    UserInfoModel userInfo = UsersInfoMap.Instance().usersInfoMap[m.memberSeq] as UserInfoModel;
                    m.userInfoModel = userInfo;
                }

                ChatMemberManager.mPreChatMembers = arg.members;
                ConnectInfoLayout.Visibility = Visibility.Collapsed;
            }
            else
            {
                mDataCtx.mChatType = ChatType.single;
                ChatMemberModelItem member = arg.members.items[0];
                mDataCtx.ChatSeq = member.memberSeq;
                mDataCtx.UserInfo = UsersInfoMap.Instance().usersInfoMap[mDataCtx.ChatSeq] as UserInfoModel;
            }

            // The current user creates the chat, so the own id and current company are used. Tag
            // is built with an empty chat seq; for example, a new room is keyed by room type, ""
            // and the own id until UpdateCreateRoomChatWindow registers the real seq.
            chatUserSeq = ApplicationCommonData.data.My.UserId;
            chatCompanyName = ApplicationCommonData.data.CurruntCompany.CompanyName;

            Tag = ChatWindowManager.GetChatWindowUniqueName(mDataCtx.mChatType, "", chatUserSeq);

            if (arg.parent != null)
            {
                ChatWinodwPositionHelper.SetChatWindowBesideParentWindow(arg.parent, this);
            }

            // InitTopMost keys on Tag, so here it runs only after Tag has been assigned above.
            InitTopMost();
            this.DataContext = this.mDataCtx;
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Only an owned EmoticonWindow triggers a reload. The call goes to the emoticonWindow
            // field, which Emoticon_Click sets when it opens that window.
            foreach (Window window in OwnedWindows)
            {
                if (window.GetType().Name.Equals("EmoticonWindow"))
                {
                    emoticonWindow.Window_LocationReload();
                }
            }
        }

        private void InitTopMost()
        {
            // Reads the saved topmost flag for this window's Tag asynchronously. A positive result
            // turns Topmost on and checks the menu entry. A failure is only logged, and the window
            // stays not topmost.
            ChatSqliteTask mChatSqliteTask = new ChatSqliteTask();
            mChatSqliteTask.delegateTaskComplete += delegate (object obj) {
                SqliteResultTO completeObject = obj as SqliteResultTO;
                if (GOExCode.SUCCESS.Equals(completeObject.code))
                {
                    int result = (int)completeObject.obj;
                    if (result > 0)
                    {
                        Topmost = true;
                        ChatContextMenuManager.SetTopmostContextMenu(Topmost);
                    }
                }
                else if (Logger.isInfo())
                {
                    Logger.writeInfo("ChatWindow/InitTopMost fail");
                }
            };
            mChatSqliteTask.GetChatTopMost(Tag.ToString());
        }

        private void AddTopMost()
        {
            // Saves the topmost flag under Tag after Topmost_Click turns it on; the outcome is
            // only logged.
            ChatSqliteTask mChatSqliteTask = new ChatSqliteTask();
            mChatSqliteTask.delegateTaskComplete += delegate (object obj) {
                SqliteResultTO completeObject = obj as SqliteResultTO;
                if (GOExCode.SUCCESS.Equals(completeObject.code))
                {
                    if (Logger.isInfo()) Logger.writeInfo("ChatWindow/AddTopMost success");
                }
                else if (Logger.isInfo())
                {
                    Logger.writeInfo("ChatWindow/AddTopMost fail");
                }
            };
            mChatSqliteTask.AddChatTopMost(Tag.ToString());
        }

        private void RemoveTopMost()
        {
            // Deletes the saved topmost flag for Tag; success and failure are only logged.
            ChatSqliteTask mChatSqliteTask = new ChatSqliteTask();
            mChatSqliteTask.delegateTaskComplete += delegate (object obj) {
                SqliteResultTO completeObject = obj as SqliteResultTO;
                if (GOExCode.SUCCESS.Equals(completeObject.code))
                {
                    if (Logger.isInfo()) Logger.writeInfo("ChatWindow/RemoveTopMost success");
                }
                else if (Logger.isInfo())
                {
                    Logger.writeInfo("ChatWindow/RemoveTopMost fail");
                }
            };
            mChatSqliteTask.RemoveChatTopMost(Tag.ToString());
        }

        private void BaseWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Runs after the window has loaded, so the HWND and visual tree exist for the scroll
            // hook and the render mode change. The paste handler registered here marks send as
            // default, so pasted text can be sent with Enter.
            initializeBaseWindow();
            InitHistoryListScrollEvent();
            SetRenderModeSoftwareOnly();
            DisableMaximizeButton();
            Icon = ImageUtil.IconToBitmapFram(Properties.Resources.icon32);
            if (flashFlag)
            {
                Flash(flashFlag, BETEWEEN_PARENTWINDOW_CAHTWINDOW);
            }

            // The conference button stays hidden unless the company function policy enables it.
            if (ApplicationCommonData.data.functionPolicy.UseConference == true)
            {
                _ConferencButton.Visibility = Visibility.Visible;
            }

            InitChatHeader();
            initChatContent();
            DataObject.AddPastingHandler(_SendMessageBox, new DataObjectPastingEventHandler(SendMessageBox_OnPaste));
            SetFocusMessageBox();
        }

        private void SetFocusMessageBox()
        {
            // A focus failure is logged and does not stop the window from loading.
            try
            {
                Keyboard.Focus(_SendMessageBox);
            }
            catch (Exception e)
            {
                Logger.writeError("ChatWindow>SetFocusMessageBox KeyBoardFocus Exception " + e.Message);
            }
        }

        private void initChatContent()
        {
            // Chooses what fills the history when the window opens. One-to-one chats load history
            // for chatUserSeq. A pubsub window opened from a received notice shows that one
            // message and stores its id for Window_Activated to confirm; otherwise it loads
            // history. Rooms load the member list and load history only when chatUserSeq is known.
            if (mDataCtx.mChatType == ChatType.single)
            {
                chatHistoryController.InitializeChatHistory(chatUserSeq);
            }
            else if (mDataCtx.mChatType == ChatType.pubsub)
            {
                if (baseArgs != null && baseArgs.GetType() == typeof(ChatPubsubRecvArg))
                {
                    ChatPubsubRecvArg pubsubArg = ((ChatPubsubRecvArg)baseArgs);
                    ChatMessageTO cmto = (ChatMessageTO)pubsubArg.chatMessage;
                    this.mRecvChatMessageId = cmto.messageId;
                    chatHistoryController.AddPubsubMessageOnNew(cmto);
                }
                else
                {
                    chatHistoryController.InitializeChatHistory(chatUserSeq);
                }
            }
            else
            {
                ChatMemberManager.InitializeChatMemberList();
                if (!chatUserSeq.Equals(string.Empty))
                {
                    chatHistoryController.InitializeChatHistory(chatUserSeq);
                }
            }

            //채팅방 생성 화면에서는 채팅방 이름을 인위적으로 만든다. 
            //주목앱과, pc앱의 채팅방 이름 관련해서 차이가 있다. 주목은 이름을 콜랩발생 이후 만들지만, pc는 알림으로 만든다. 그래서 강제로 만들어줌.
            if (mDataCtx.mChatType == ChatType.room && StringUtil.isEmpty(mDataCtx.ChatSeq))
            {
                // A room with no ChatSeq has not been created yet, so a local presence line
                // announcing the creation is added to the view.
                ChatMessageTO obj = new ChatMessageTO();
                obj.message = Properties.Resources.LAB_CHAT_ROOMCREATE;
                chatHistoryController.AddPresenceMessage(obj);
            }
        }

        private void InitHistoryListScrollEvent()
        {
            // Hooks scrolling on the history list so that reaching the bottom hides the
            // hidden-chat banner. No hook is added if no ScrollViewer is found.
            ScrollViewer svChatHistoryScroll = ControlUtil.GetScrollViewer(_chatHistory) as ScrollViewer;
            if (svChatHistoryScroll != null)
            {
                svChatHistoryScroll.ScrollChanged += new ScrollChangedEventHandler(ChatHistoryListScrollChange);
            }
        }

        /**
         * 일부 컴퓨터에서 DirectX Hardware Acceleration 으로 문제를 일으키는 것을 방지하기위한 글로벌 RenderOption 
         */
        private void SetRenderModeSoftwareOnly()
        {
            try
            {
                // The HwndSource exists only once the window has a handle, which is why this runs
                // from Loaded. Software rendering is set on this window's composition target. Any
                // exception, including one from a missing source, is logged and rendering stays as
                // it was.
                HwndSource hwndSource = (HwndSource)PresentationSource.FromVisual(this);
                HwndTarget hwndTarget = hwndSource.CompositionTarget;
                hwndTarget.RenderMode = System.Windows.Interop.RenderMode.SoftwareOnly;

            }
            catch (Exception exception)
            {
                Logger.writeError("ChatWindow>SetRenderModeSoftwareOnly Exception " + exception.Message);
            }

        }

        private void ContentsGridSizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Each bubble recomputes its width against this window whenever the content grid
            // changes size.
            foreach (RichTextViewer rtv in bubbleRichTextViewers)
            {
                rtv.ReSetWidth(rtv, this);
            }
        }

        private void InitChatHeader()
        {
            // One-to-one headers show the partner and pubsub headers show the publisher. Room
            // headers show the member-count label, a space, the room name and a fixed group
            // thumbnail.
            if (mDataCtx.mChatType == ChatType.single)
            {
                SetHeaderUserInfo(UsersInfoMap.Instance().usersInfoMap[mDataCtx.ChatSeq] as UserInfoModel);
            }
            else if (mDataCtx.mChatType == ChatType.pubsub)
            {
                SetHeaderUserInfo(UsersInfoMap.Instance().usersInfoMap[mDataCtx.PubsubUserSeq] as UserInfoModel);
            }
            else
            {
                mDataCtx.ChatTitle = String.Format(Properties.Resources.LAB_RECENT_MEMBERCOUNT, mDataCtx.MemberCount) + " " + mDataCtx.RoomLabel;
                mDataCtx.MemberImage = "Image/groupchat_thumb22.png";
            }
        }

        private void SetHeaderUserInfo(UserInfoModel userInfo)
        {
            // When the user map has no entry, the header falls back to name, jobTitle and
            // thumbNailPath from the open argument. Windows created through ChatNewWindowArg never
            // set these fields.
            if (userInfo != null)
            {
                mDataCtx.ChatTitle = userInfo.Name;
                mDataCtx.MemberExtInfo = OrgNonDeptMemberExtProfileConvert.GetMemberExtInfoString(userInfo);
                mDataCtx.MemberImage = userInfo.Thumbnail;
            }
            else
            {
                mDataCtx.ChatTitle = name;
                mDataCtx.MemberExtInfo = jobTitle;
                mDataCtx.MemberImage = thumbNailPath;
            }
        }

        /**
         * 윈도우 사이즈 초기화
         */
        private void InitializeChatWinSize()
        {
            // Without a restored size the window gets a fixed default width, also used as
            // MinWidth: 440 for rooms and 300 otherwise. Rooms always disable the send button and
            // open the member column at 130, whether or not a size was restored.
            if (!isRestoreWindowSize)
            {
                //일대일 인 경우에만 사이즈를 조정해줌. 멀티채팅방 입장에서는 각자가 요구하는 크기가 다름.
                if (mDataCtx.mChatType == ChatType.room)
                {
                    _SendButton.IsEnabled = false;
                    mDataCtx.MemberLayoutWidth = new GridLength(MEMBER_LAYOUT_DEFAULT_WIDTH);
                    Width = MULTI_WINDOW_WIDTH;
                    MinWidth = MULTI_WINDOW_WIDTH;
                }
                else
                {
                    Width = SINGLE_WINDOW_WIDTH;
                    MinWidth = SINGLE_WINDOW_WIDTH;
                }
            }
            else
            {
                if (mDataCtx.mChatType == ChatType.room)
                {
                    _SendButton.IsEnabled = false;
                    mDataCtx.MemberLayoutWidth = new GridLength(MEMBER_LAYOUT_DEFAULT_WIDTH);
                }
            }
        }

        /// <summary>
        /// 내부창 넓히기/닫히기 정보 업데이트
        /// </summary>
        /// <param name="isRestore"></param>
        protected override void OnRestoreWindowSize(bool isRestore)
        {
            // Recorded for InitializeChatWinSize, which reads the flag when the title button is
            // set up.
            this.isRestoreWindowSize = isRestore;
            base.OnRestoreWindowSize(isRestore);
        }

        protected override void SetOnTitleButton(ContentPresenter presenter)
        {
            // Window sizing happens here, during title setup. The context menu manager is also
            // created here, so any code that uses it works only after this method has run.
            InitializeChatWinSize();

            _ChatContextMenuButton = (Button)FindResource("TitleButton");
            presenter.Content = _ChatContextMenuButton;
            ChatContextMenuManager = new ChatContextMenuMgt(this);
            ChatContextMenuManager.InitializeChatContextMenuEvent();

            //ChatWindow의 메뉴버튼이 SetOnTitleButton인데, 이벤트 등록을 하는 공통의 ChatContextMenuManager 에서 하지 않고, 각각의 ChatWindow에서 하는 이유는 ChatWindow의 하나의 Window에서 진행되는 issue 를 Handling 하기 위함이다.
            ChatContextMenuManager.TopMostEvent += new ChatContextMenuMgt.MenuEvent(Topmost_Click);
            ChatContextMenuManager.SaveChatEvent += new ChatContextMenuMgt.MenuEvent(SaveChat_Click);
            ChatContextMenuManager.SetRoomNameEvent += new ChatContextMenuMgt.MenuEvent(SetRoomName_Click);
            ChatContextMenuManager.ExitEvent += new ChatContextMenuMgt.MenuEvent(RoomExit_Click);

            // Sets the starting menu type for each chat type. Rooms start in MULTIOFF with the
            // file button disabled, the same state SetLeaveChatWindow uses; SetLiveChatWindow
            // switches to MULTI_FIRST and enables the controls again.
            if (mDataCtx.mChatType == ChatType.single)
            {
                ChatContextMenuManager.SetChatContextMenuType(ChatContextMenuType.TYPE_SINGLE_FIRST);
            }
            else if (mDataCtx.mChatType == ChatType.pubsub)
            {
                ChatContextMenuManager.SetChatContextMenuType(ChatContextMenuType.TYPE_PUBSUB);
            }
            else
            {
                ChatContextMenuManager.SetChatContextMenuType(ChatContextMenuType.TYPE_MULTIOFF);
                _FileButton.IsEnabled = false;
            }

            base.SetOnTitleButton(presenter);
        }

        /**
         * Menu Click Event Handler
         * @sender Object
         */
        private void Topmost_Click(object sender)
        {
            // Toggles Topmost, updates the menu check and saves the new state under Tag, so
            // InitTopMost restores it the next time this chat opens.
            Topmost = !Topmost;
            ChatContextMenuManager.SetTopmostContextMenu(Topmost);

            if (Topmost)
            {
                AddTopMost();
            }
            else
            {
                RemoveTopMost();
            }
        }

        private void Invited_Click(Object sender)
        {
            // Opens the group picker modally, seeded with the current members. Only picks whose
            // isConCreate is false count, and with none nothing happens. In a one-to-one chat the
            // picks open a new room window and this chat is left unchanged. In a room not yet
            // created they join the pre-chat members; in an existing room an invite is sent.
            GroupWindow groupWindow = new GroupWindow(ChatMemberManager.GetCurrentChatMemberList());
            groupWindow.Owner = this;
            groupWindow.mParentWindow = this;
            bool? result = groupWindow.ShowDialog();
            int selectedGroupCount = 0;
            if (result.Value)
            {
                foreach (GroupViewModel item in groupWindow.mDataCtx.SelectedGroupCollection)
                {
                    if (item.isConCreate == false)
                    {
                        selectedGroupCount += 1;
                    }
                }
                if (selectedGroupCount == 0)
                {
                    return;
                }
                if (mDataCtx.mChatType == ChatType.single)
                {
                    ChatNewWindowArg arg = new ChatNewWindowArg();
                    arg.parent = this;
                    arg.members = ChatMemberManager.GetChatMembersFromGroupWindow(groupWindow);
                    BaseWindow.ShowActiveSingleWindow(typeof(ChatWindow), null, arg);
                }
                else
                {
                    if (StringUtil.isEmpty(mDataCtx.ChatSeq))
                    {
                        ChatMemberManager.GetChatMembersFromGroupWindowAddPreChatMembers(groupWindow);
                    }
                    else
                    {
                        ChatMemberManager.InvitedRoomMember(groupWindow);
                    }
                }
            }
        }

        private void SaveChat_Click(object sender)
        {
            // Hands the history to the controller for storage in the local SQLite database.
            chatHistoryController.SaveChatHistoryToSqlite();
        }

        /// <summary>
        /// 채팅방 이름 설정
        /// 단체 채팅 - 멤버 중에서 한 명에 의해 설정 되고 수정 가능.
        /// 1:1 채팅 - 각 멤버에 localDB에 저장되고 (chat db).
        /// </summary>
        /// <param name="sender"></param>
        private void SetRoomName_Click(object sender)
        {
            // Edits the room label. On confirm, rooms show the member-count label followed by the
            // new name, and other chats show the name alone.
            ReNameRoomDialog roomNameDialog = new ReNameRoomDialog(mDataCtx.RoomLabel, chatUserSeq, mDataCtx.ChatSeq, mDataCtx.mChatType);
            roomNameDialog.mParentWindow = this;
            var result = roomNameDialog.ShowDialog();
            if (result.GetValueOrDefault())
            {
                mDataCtx.RoomLabel = roomNameDialog.roomName;

                if (mDataCtx.mChatType == ChatType.room)
                {
                    mDataCtx.ChatTitle = String.Format(Properties.Resources.LAB_RECENT_MEMBERCOUNT, mDataCtx.MemberCount) + " " + mDataCtx.RoomLabel;
                }
                else
                {
                    mDataCtx.ChatTitle = mDataCtx.RoomLabel; 
                }
            }
        }

        /**
         * 나가기
         */
        private void RoomExit_Click(object sender)
        {
            // Both branches ask for confirmation first. Pubsub notices are removed through
            // RemovePubsub, and every other chat type is left through RoomLeave.
            if (mDataCtx.mChatType == ChatType.pubsub)
            {
                bool? result = GOMsgBox.Show(Properties.Resources.LAB_ALIM, Properties.Resources.ALERT_SINGLECHAT_DELETE, MsgBoxButtonType.YESNO, this);
                if (result.Value)
                {
                    RemovePubsub();
                }
            }
            else
            {
                bool? result = GOMsgBox.Show(Properties.Resources.LAB_ALIM, Properties.Resources.ALERT_ROOM_LEAVE, MsgBoxButtonType.YESNO, this);
                if (result.Value)
                {
                    RoomLeave();
                }
            }
        }

        /**
         * ButtonEvent
         */
        private void File_Click(object sender, RoutedEventArgs e)
        {
            // Picks several files at once. ValidAttachFileSize returns 1 when every file fits, and
            // then all files are queued. A result of -1 shows the maximum-size message and sends
            // nothing. Any other result asks, listing the message it filled, whether to send only
            // the files that pass the single-file check. Queued files are spaced 100 ms apart on
            // the UI thread.
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.Multiselect = true;
            dialog.Filter = "All files (*.*)|*.*";

            if (dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
            {
                string message = "";
                int result = SendMessageMgt.ValidAttachFileSize(dialog.FileNames, ref message);
                if (result == 1)
                {
                    foreach (String path in dialog.FileNames)
                    {
                        SendMessageManager.SendFileEnQueue(path, chatUserSeq);
                        System.Threading.Thread.Sleep(100);
                    }
                }
                else if (result == -1)
                {
                    GOMsgBox.Show(string.Format(Properties.Resources.MSG_CHAT_ATT_MAX_SIZE, ApplicationCommonData.data.functionPolicy.chatPolicy.MaxAttachSize), this);
                }
                else
                {
                    bool? showResult = GOMsgBox.Show(Properties.Resources.LAB_ALIM, string.Format(Properties.Resources.MSG_CHAT_MULTI_ATT_MAX_SIZE, ApplicationCommonData.data.functionPolicy.chatPolicy.MaxAttachSize) + "\n\n" + message, MsgBoxButtonType.YESNO, this);
                    if (showResult.Value)
                    {
                        foreach (String path in dialog.FileNames)
                        {
                            if (SendMessageMgt.ValidAttachFileSize(path))
                            {
                                SendMessageManager.SendFileEnQueue(path, chatUserSeq);
                                System.Threading.Thread.Sleep(100);
                            }
                        }

                    }
                }
            }
        }

        private void SendButton_Click(object sender, RoutedEventArgs e)
        {
            // A pending emoticon preview is sent before the text. Non-blank text marks the send
            // button as default, which SendMessage requires before it sends.
            SendEmoticonPreview();

            if (_SendMessageBox.Text.Trim().Length > 0)
            {
                _SendButton.IsDefault = true;
            }

            SendMessage(_SendMessageBox.Text.ToString());
        }

        private void RoomLeave()
        {
            // A room that was never created has nothing to leave on the server, so the window just
            // closes. Otherwise running transfers are cancelled only if the user agrees; declining
            // keeps the user in the room.
            if (StringUtil.isEmpty(mDataCtx.ChatSeq))
            {
                Close();
                return;
            }
            if (SendMessageManager.isWorkingProcess())
            {
                bool? result = GOMsgBox.Show(Properties.Resources.LAB_ALIM, Properties.Resources.ALERT_EXIST_CHAT_WORK, MsgBoxButtonType.YESNO, this);
                if (result.Value)
                {
                    SendMessageManager.CancelAllWorkinProcess();
                }
                else
                {
                    return;
                }
            }

            // On success the window switches to the left state and then closes. On failure the
            // server result is shown and the window stays open.
            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO obj) {
                CommandResultTO completeObject = obj;
                if (GOExCode.SUCCESS.Equals(completeObject.code))
                {
                    SetLeaveChatWindow();
                    Close();
                }
                else
                {
                    GOMsgBox.Show(completeObject, this);
                }
            };
            worker.RoomLeaveCommand(mDataCtx.ChatSeq, chatUserSeq);
        }

        private void RemovePubsub()
        {
            // Deletes the pubsub chat for the own user. The command result wraps a second result,
            // and the window closes only when both codes are success. Either failure is shown in a
            // message box without an owner.
            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO obj) {
                CommandResultTO completeObject = obj;
                if (GOExCode.SUCCESS.Equals(completeObject.code))
                {
                    RemoveChatHistoryTO removeChatHistoryto = completeObject.obj as RemoveChatHistoryTO;
                    if (GOExCode.SUCCESS.Equals(removeChatHistoryto.code))
                    {
                        Close();
                    }
                    else
                    {
                        GOMsgBox.Show(removeChatHistoryto, null);
                    }
                }
                else
                {
                    GOMsgBox.Show(completeObject, null);
                }
            };
            worker.ChatRemoveCommand(mDataCtx.ChatSeq, ChatType.pubsub, ApplicationCommonData.data.My.UserId);
        }

        private void ChatHistoryListScrollChange(object sender, ScrollChangedEventArgs e)
        {
            // Hides the hidden-chat banner once the view is within the last 3% of its scroll
            // range. For example, offset 980 of 1000 gives 98 and hides it, while 960 gives 96 and
            // keeps it. When nothing can scroll, 0/0 is NaN and the comparison is false.
            ScrollViewer mScrollViewer = sender as ScrollViewer;
            double percent = ((mScrollViewer.VerticalOffset) / mScrollViewer.ScrollableHeight) * 100;

            if (percent > 97)
            {
                _HiddenChatGrid.Visibility = Visibility.Collapsed;
            }
        }

        /**
         * 대화방 나가기 이후 처리 로직
         */
        public void SetLeaveChatWindow()
        {
            // Puts the window into the left state: the menu switches to room-off, all send and
            // invite controls are disabled, the title is replaced and the message box is locked
            // with an explanatory text. IsLeaveRoom records the state for the drop handler.
            ChatContextMenuManager.SetChatContextMenuType(ChatContextMenuType.TYPE_MULTIOFF);
            _FileButton.IsEnabled = false;
            _SendButton.IsEnabled = false;
            _CaptureButton.IsEnabled = false;
            _InvitedButton.IsEnabled = false;
            _EmoticonButton.IsEnabled = false;
            IsLeaveRoom = true;
            mDataCtx.ChatTitle = Properties.Resources.LAB_LEAVEROOM;
            _SendMessageBox.IsEnabled = false;
            _SendMessageBox.Text = Properties.Resources.LAB_LEAVEROOM_EDITTEXT;
        }

        public void SetSearchMode(bool flag)
        {
            // Search mode disables all input controls and shows the search-down control plus a
            // hint in the disabled message box. Leaving search mode enables them again and clears
            // the text.
            if (flag == true)
            {
                _EmoticonButton.IsEnabled = false;
                _FileButton.IsEnabled = false;
                _CaptureButton.IsEnabled = false;
                _SendButton.IsEnabled = false;
                _InvitedButton.IsEnabled = false;
                _SendMessageBox.IsEnabled = false;

                _SearchModeDown.Visibility = Visibility.Visible;
                _SendMessageBox.Text = Properties.Resources.SEARCH_MODE_CHAT_HINT;
            }
            else
            {
                _EmoticonButton.IsEnabled = true;
                _FileButton.IsEnabled = true;
                _CaptureButton.IsEnabled = true;
                _SendButton.IsEnabled = true;
                _InvitedButton.IsEnabled = true;
                _SendMessageBox.IsEnabled = true;

                _SearchModeDown.Visibility = Visibility.Collapsed;
                _SendMessageBox.Text = "";
            }
        }

        public void SetLiveChatWindow()
        {
            // Reverses SetLeaveChatWindow for a room the user is back in. The room menu, the
            // controls and the member-count title are restored.
            ChatContextMenuManager.SetChatContextMenuType(ChatContextMenuType.TYPE_MULTI_FIRST);
            _SendButton.IsEnabled = true;
            _FileButton.IsEnabled = true;
            _CaptureButton.IsEnabled = true;
            _InvitedButton.IsEnabled = true;
            _EmoticonButton.IsEnabled = true;
            IsLeaveRoom = false;
            mDataCtx.ChatTitle = string.Format(Properties.Resources.LAB_RECENT_MEMBERCOUNT, mDataCtx.MemberCount) + " " + mDataCtx.RoomLabel;
            _SendMessageBox.IsEnabled = true;
            _SendMessageBox.Text = "";
        }

        /// <summary>
        /// 채팅방이 만들어진 이후에 ChatWindow의 Instance가 생성된 경우에 사용된다. 이미 만들어진 채팅방 정보를 입력함
        /// </summary>
        public void UpdateCreateRoomChatWindow(string chatSeq)
        {
            // Called once the server has created the room. It stores the new ChatSeq and registers
            // the window identity again under it, built from chat type, the new seq and
            // chatUserSeq.
            mDataCtx.ChatSeq = chatSeq;
            SetWindowIdentityValue(this.GetType(), ChatWindowManager.GetChatWindowUniqueName(mDataCtx.mChatType, chatSeq, chatUserSeq));
        }

        /**
         * 타이틀 중앙 텍스부분 어플리케이션 타이틀
         */
        protected override void SetOnTitleLeft(ContentPresenter presenter)
        {
            // Builds the left side of the title from the LeftTopContent resource: a 16x16
            // application icon and the company name chosen during initialization.
            Grid leftTopContent = (Grid)FindResource("LeftTopContent");
            Image icon = (Image)(LogicalTreeHelper.FindLogicalNode(leftTopContent, "leftIcon"));
            icon.Width = 16;
            icon.Height = 16;
            icon.Source = ImageUtil.IconToBitmapFram(Properties.Resources.icon16);
            companyNameTextBlock = (TextBlock)(LogicalTreeHelper.FindLogicalNode(leftTopContent, "companyName"));
            companyNameTextBlock.Text = chatCompanyName;
            presenter.Content = leftTopContent;
            base.SetOnTitleLeft(presenter);
        }

        /**
         * 1:1 채팅학기를 서버에서 할 수 있기 때문에 추후 userSeq와 companyName을 활용할 수 있게 한다.
         */
        public void SetCompanyName(String name, string userId)
        {
            // Updates the company name in the title. On a window with no chatUserSeq, the first
            // call also adopts userId and loads history; later calls only change the label.
            companyNameTextBlock.Text = name;
            if (chatUserSeq == string.Empty)
            {
                chatUserSeq = userId;
                chatHistoryController.InitializeChatHistory(chatUserSeq);
            }
        }

        protected override void WindowCloseClick(Object sender, RoutedEventArgs e)
        {
            // The emoticon window is closed before the close check, even when ProcessClose then
            // keeps this window open.
            if (emoticonWindow != null)
            {
                emoticonWindow.Close();
            }
            if (ProcessClose())
            {
                base.WindowCloseClick(sender, e);
            }
        }

        private Boolean ProcessClose()
        {
            // Returns whether the window may close. With transfers running, the user chooses: yes
            // cancels them and closes, no keeps the window. With nothing running, the cancel is
            // still issued and closing goes ahead.
            Boolean isClose = true;
            if (SendMessageManager.isWorkingProcess())
            {
                bool? result = GOMsgBox.Show(Properties.Resources.LAB_ALIM, Properties.Resources.ALERT_EXIST_CHAT_WORK, MsgBoxButtonType.YESNO, this);
                if (result.Value)
                {
                    SendMessageManager.CancelAllWorkinProcess();
                }
                else
                {
                    isClose = false;
                }
            }
            else
            {
                SendMessageManager.CancelAllWorkinProcess();
            }

            return isClose;
        }

        public String GetChatUserSeq()
        {
            return chatUserSeq;
        }

        /// <summary>
        /// Id of the last chat message received while the window was inactive; Window_Activated
        /// confirms it and clears it. Only the latest id is held, so each new inactive message
        /// replaces the one before.
        /// </summary>
        public String mRecvChatMessageId { get; set; }

        public void ChatMessageEvent(ChatMessageTO cmto)
        {
            // The type comparison ignores case. A chat message whose resource equals this client's
            // XMPP resource only updates the matching send status and is not added as a new
            // bubble.
            bool isChat = string.Equals(ChatMessageTO.TYPE_CHAT.ToString(), cmto.type, StringComparison.OrdinalIgnoreCase);

            // 관리자 CC 메시지인 경우 (IM Gate에서 발송하는 업무처리 CC 메시지에 마지막에 붙는 파일(보낸파일로 표시됨) 처리)
            if (isChat && cmto.resource != null && ApplicationCommonData.data.Xmpp.Resource.Equals(cmto.resource))
            {
                chatHistoryController.UpdateChatStatus(cmto);
                return;
            }

            // Chatting Undock Mode 에서의 채팅 메시지 수신
            if (isChat && !isWindowActivated)
            {
                // Only chat messages flash the window, and only while it is not active; other
                // types never flash here.
                Flash(true, BETEWEEN_PARENTWINDOW_CAHTWINDOW);
            }

            chatHistoryController.AddChatMessage(cmto);

            //활성화 되었을때, MessageCount를 비운다. 비활성화 되었을때, MessageCount를 비우면 좋지 못한 UX, 고객사 반응
            if (isWindowActivated)
            {
                if (isChat)
                {
                    ConfirmManager.confirmChatMessage(cmto.messageId);
                }
            }
            else
            {
                mRecvChatMessageId = cmto.messageId;    //confirm message의 비활성화 상태에서 message를 recv하고 
                                                        //focuseActivated가 되었을 때 message를 confirm 시킴
            }
        }

        public void ChatPresenceEnvent(ChatMessageTO cmto)
        {
            // Every presence line is shown and also passed to the member manager. A room join
            // whose sender passes ExistGroupInUser reloads the member list. A leave or kickout
            // that isMyRoomLeave accepts switches the window to the left state.
            chatHistoryController.AddPresenceMessage(cmto);
            ChatMemberManager.ProcChatMessageTO(cmto);

            if (string.Equals(ChatMessageTO.SUBTYPE_ROOMJOIN.ToString(), cmto.subtype, StringComparison.OrdinalIgnoreCase) &&
                ApplicationCommonData.data.GroupCompany.ExistGroupInUser(cmto.from.userSeq))
            {
                ChatMemberManager.InitializeChatMemberList();
            }

            if (isMyRoomLeave(cmto))
            {
                SetLeaveChatWindow();
            }
        }

        private bool isMyRoomLeave(ChatMessageTO cmto)
        {
            // True for a ROOMLEAVE whose sender seq passes ExistGroupInUser, or for a ROOMKICKOUT
            // whose target passes it. Subtype comparison ignores case.
            bool isMyRoomLeave = false;

            if (string.Equals(ChatMessageTO.SUBTYPE_ROOMLEAVE.ToString(), cmto.subtype, StringComparison.OrdinalIgnoreCase) &&
                        ApplicationCommonData.data.GroupCompany.ExistGroupInUser(cmto.from.userSeq))
            {
                isMyRoomLeave = true;
            }
            if (string.Equals(ChatMessageTO.SUBTYPE_ROOMKICKOUT.ToString(), cmto.subtype, StringComparison.OrdinalIgnoreCase) &&
                    ApplicationCommonData.data.GroupCompany.ExistGroupInUser(cmto.to))
            {
                isMyRoomLeave = true;
            }

            return isMyRoomLeave;
        }

        private void SendMessage(string msg)
        {
            // Sends only when the send button is default; Enter, the send button and paste set
            // that for non-blank text. The box is cleared and the flag reset before sending, so a
            // second trigger does nothing.
            if (StringUtil.isEmpty(msg) || !_SendButton.IsDefault)
                return;

            _SendMessageBox.Text = "";
            _SendButton.IsDefault = false;
            // Trailing CR and LF characters are removed, and text that held only line breaks is
            // dropped. Trailing spaces are then removed, and text made only of spaces becomes a
            // single space. For example, "hi  \r\n" sends "hi" and "   \r\n" sends " ".
            msg = msg.TrimEnd(Environment.NewLine.ToCharArray());

            if (msg.Equals("")) return;

            msg = msg.TrimEnd(' ');

            if (msg.Equals("")) msg = " ";

            SendMessageManager.SendMessageEnQueue(msg, chatUserSeq);
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            // Activation stops flashing and confirms a message that arrived while the window was
            // inactive. The stored id is then cleared so that message is confirmed once.
            isWindowActivated = true;
            Flash(false, 0);

            if (StringUtil.isNotEmpty(mRecvChatMessageId))
            {
                ConfirmManager.confirmChatMessage(mRecvChatMessageId);
                mRecvChatMessageId = null;
            }
        }

        public void AttachFileDownload_Click(object sender, RoutedEventArgs e)
        {
            // The button's Tag carries the received-file bubble, and its file is queued for
            // download under its own name.
            LeftFileSpeech leftFileSpeech = ((Button)sender).Tag as LeftFileSpeech;
            this.SendMessageManager.DownloadFileEnQueue(leftFileSpeech.uploadFile.attId, leftFileSpeech.messageId, leftFileSpeech.uploadFile.attName, FileDownType.DOWNFILE);
        }

        public void AttachFileDownloadAs_Click(object sender, RoutedEventArgs e)
        {
            // Save-as writes the chosen full path onto the bubble before queuing, so
            // FolderOpen_Click and a later open find the file at that path.
            LeftFileSpeech leftFileSpeech = ((Button)sender).Tag as LeftFileSpeech;

            Microsoft.Win32.SaveFileDialog save_file_dialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "All(*.*)|*"
            };

            save_file_dialog.FileName = leftFileSpeech.uploadFile.attName;

            if (save_file_dialog.ShowDialog() == true)
            {
                leftFileSpeech.uploadFile.attFilePath = save_file_dialog.FileName;
                this.SendMessageManager.DownloadAsFileEnQueue(leftFileSpeech.uploadFile.attId, leftFileSpeech.messageId, save_file_dialog.FileName, FileDownType.DOWNFILE);
            }
        }

        public void FileUploaeRetry_Click(object sender, RoutedEventArgs e)
        {
            // Retry depends on status. A cancelled or failed upload is queued again from its local
            // path under the same cid. A cancelled or failed download of an own upload is queued
            // again as UPFILE. Any other status does nothing.
            RightFileSpeech rightFileSpeech = ((Button)sender).Tag as RightFileSpeech;

            if (rightFileSpeech.uploadFile.uploadStatus == FileDownUploadStatus.UploadCancel || rightFileSpeech.uploadFile.uploadStatus == FileDownUploadStatus.UploadFail)
            {
                this.SendMessageManager.RetrySendFileEnQueue(rightFileSpeech.cid, rightFileSpeech.uploadFile.attFilePath, chatUserSeq);
            }
            else if (rightFileSpeech.uploadFile.uploadStatus == FileDownUploadStatus.UploadFileDownCancel || rightFileSpeech.uploadFile.uploadStatus == FileDownUploadStatus.UploadFileDownFail)
            {
                this.SendMessageManager.DownloadFileEnQueue(rightFileSpeech.uploadFile.attId, rightFileSpeech.messageId, rightFileSpeech.uploadFile.attName, FileDownType.UPFILE);
            }
        }

        public void FileUploaeDelete_Click(object sender, RoutedEventArgs e)
        {
            // Only cancelled or failed uploads can be removed; the history controller drops the
            // bubble by its cid.
            RightFileSpeech rightFileSpeech = ((Button)sender).Tag as RightFileSpeech;

            if (rightFileSpeech.uploadFile.uploadStatus == FileDownUploadStatus.UploadCancel || rightFileSpeech.uploadFile.uploadStatus == FileDownUploadStatus.UploadFail)
            {
                this.chatHistoryController.RemoveSendFailMessage(rightFileSpeech.cid);
            }
        }

        public void FileUploadCancel_Click(object sender, RoutedEventArgs e)
        {
            // Cancels according to state: a running upload is cancelled by cid, and a running
            // download of the own file by message id.
            RightFileSpeech rightFileSpeech = ((Button)sender).Tag as RightFileSpeech;

            if (rightFileSpeech.uploadFile.uploadStatus == FileDownUploadStatus.UploadFileUploading)
            {
                this.SendMessageManager.SendFileCancel(rightFileSpeech.cid);
            }
            else if (rightFileSpeech.uploadFile.uploadStatus == FileDownUploadStatus.UploadFileDowning)
            {
                this.SendMessageManager.DownFileCancel(rightFileSpeech.messageId);
            }
        }

        public void FileDownCancel_Click(object sender, RoutedEventArgs e)
        {
            LeftFileSpeech leftFileSpeech = ((Button)sender).Tag as LeftFileSpeech;

            // Cancels a running download of a received file by its message id.
            this.SendMessageManager.DownFileCancel(leftFileSpeech.messageId);
        }

        public void UploadFileDown_Click(object sender, RoutedEventArgs e)
        {
            RightFileSpeech rightFileSpeech = ((Button)sender).Tag as RightFileSpeech;

            // Queues a download of an own uploaded file by attachment id, marked UPFILE.
            this.SendMessageManager.DownloadFileEnQueue(rightFileSpeech.uploadFile.attId, rightFileSpeech.messageId, rightFileSpeech.uploadFile.attName, FileDownType.UPFILE);
        }

        public void UploadFileDownAs_Click(object sender, RoutedEventArgs e)
        {
            RightFileSpeech rightFileSpeech = ((Button)sender).Tag as RightFileSpeech;

            // Save-as for an own uploaded file, queued as UPFILE with the chosen full path.
            Microsoft.Win32.SaveFileDialog save_file_dialog = new Microsoft.Win32.SaveFileDialog()
            {
                Filter = "All(*.*)|*",
            };

            save_file_dialog.FileName = rightFileSpeech.uploadFile.attName;

            if (save_file_dialog.ShowDialog() == true)
            {
                this.SendMessageManager.DownloadAsFileEnQueue(rightFileSpeech.uploadFile.attId, rightFileSpeech.messageId, save_file_dialog.FileName, FileDownType.UPFILE);
            }
        }

        public void FolderOpen_Click(object sender, RoutedEventArgs e)
        {
            string folderPath = "";
            // A Tag that is a received bubble is read as one; any other Tag is treated as a sent
            // bubble. The shell opens the folder part of the file path. With no path the
            // configured download folder is used, and a launch error is shown to the user.
            if (((Button)sender).Tag.GetType().Equals(typeof(LeftFileSpeech)))
            {
                LeftFileSpeech leftFileSpeech = (LeftFileSpeech)((Button)sender).Tag;
                folderPath = StringUtil.getPathExtractFromFilePath(leftFileSpeech.uploadFile.attFilePath);
            }
            else
            {
                RightFileSpeech rightFileSpeech = (RightFileSpeech)((Button)sender).Tag;
                folderPath = StringUtil.getPathExtractFromFilePath(rightFileSpeech.uploadFile.attFilePath);
            }
            
            if (StringUtil.isEmpty(folderPath))
            {
                folderPath = ApplicationConfigData.GetConfig().GetDownloadPath();
            }
            try
            {
                Process.Start(folderPath);
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                GOMsgBox.Show(exception.Message, this);
            }
        }

        public void DownFileName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Opens a received file when its name is clicked. A Tag without a bubble or without a
            // file is logged and ignored.
            LeftFileSpeech leftFileSpeech = (LeftFileSpeech)((TextBlock)sender).Tag;

            if (leftFileSpeech == null || leftFileSpeech.uploadFile == null)
            {
                Logger.writeWarn("ChatWindow/DownFileName_MouseLeftButtonUp Invalid LeftFileSpeech Item");
                return;
            }

            ExecuteFile(leftFileSpeech.uploadFile.attFilePath, leftFileSpeech.uploadFile.attName, leftFileSpeech.uploadFile.attSize, leftFileSpeech.uploadFile.attId, leftFileSpeech.messageId, FileDownType.DOWNFILE);
        }

        private void ExecuteFile(string attFilePath, string attName, string attSize, string attId, string messageId, FileDownType downType)
        {
            // No local path means the file was never downloaded, so a download is queued instead
            // of opening anything.
            if (StringUtil.isEmpty(attFilePath))
            {
                this.SendMessageManager.DownloadFileEnQueue(attId, messageId, attName, downType);
                return;
            }
            //다운로드한 파일인 경우 전체경로로 되어 있는데 아닌 경우 정책경로 아래로 전체경로 생성
            string filePath = attFilePath.Contains(@"\") ? attFilePath : ApplicationConfigData.GetConfig().GetDownloadPath() + @"\" + attFilePath;

            try
            {
                // A bare name resolves under the download folder: "a.pdf" becomes the download
                // path plus "\a.pdf", while a path containing a backslash is used as it is. If
                // launching fails and FileUtil.isValidationFileSize rejects the file against
                // attSize, the file is downloaded again; otherwise the launch error is shown.
                Process.Start(filePath);
            }
            catch (System.ComponentModel.Win32Exception exception)
            {
                if (!FileUtil.isValidationFileSize(filePath, attSize))
                {
                    this.SendMessageManager.DownloadFileEnQueue(attId, messageId, attName, downType);
                }
                else
                {
                    GOMsgBox.Show(exception.Message, this);
                }
            }
        }

        public void UrlMeta_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            try
            {
                // Only an OGMeta tag is handled. Its URL must parse as an absolute http or https
                // URI before the shell opens it; anything else is logged, and so are exceptions.
                if (((Grid)sender).Tag.GetType().Equals(typeof(GroupOffice.Chat.UrlMeta.OGMeta)))
                {
                    GroupOffice.Chat.UrlMeta.OGMeta urlMeta = (GroupOffice.Chat.UrlMeta.OGMeta)((Grid)sender).Tag;
                    Uri metaUri;
                    if (Uri.TryCreate(urlMeta.Url, UriKind.Absolute, out metaUri)
                        && (metaUri.Scheme == Uri.UriSchemeHttp || metaUri.Scheme == Uri.UriSchemeHttps))
                    {
                        Process.Start(metaUri.AbsoluteUri);
                    }
                    else
                    {
                        Logger.writeWarn("ChatWindow/UrlMeta_MouseLeftButtonUp Unsupported url " + urlMeta.Url);
                    }
                }
            } 
            catch (Exception exception)
            {
                Logger.writeError("ChatWindow/UrlMeta_MouseLeftButtonUp Exception msg-", exception.Message);
            }

        }

        public void UploadFileName_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Follows the same flow as DownFileName_MouseLeftButtonUp, but for a sent file and
            // with UPFILE for any download.
            RightFileSpeech rightFileSpeech = (RightFileSpeech)((TextBlock)sender).Tag;

            if (rightFileSpeech == null || rightFileSpeech.uploadFile == null)
            {
                Logger.writeWarn("ChatWindow/DownFileName_MouseLeftButtonUp Invalid RightFileSpeech Item");
                return;
            }

            ExecuteFile(rightFileSpeech.uploadFile.attFilePath, rightFileSpeech.uploadFile.attName, rightFileSpeech.uploadFile.attSize, rightFileSpeech.uploadFile.attId, rightFileSpeech.messageId, FileDownType.UPFILE);
        }

        public void BubbleAttImage_MouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            // An image bubble with a small photo path opens the image viewer; a sent image also
            // needs an attId. Otherwise the file is opened or downloaded through ExecuteFile. Tags
            // of any other type are ignored.
            if (((Image)sender).Tag == null) return;

            if (((Image)sender).Tag.GetType() == typeof(LeftFileSpeech))
            {
                LeftFileSpeech leftFileSpeech = ((Image)sender).Tag as LeftFileSpeech;

                if (leftFileSpeech == null || leftFileSpeech.uploadFile == null)
                {
                    Logger.writeWarn("ChatWindow/DownFileName_MouseLeftButtonUp Invalid LeftFileSpeech Item");
                    return;
                }
                if (StringUtil.isNotEmpty(leftFileSpeech.uploadFile.photoSmallFullPath))
                {
                    ShowImageViewWindow(leftFileSpeech.messageId);
                    return;
                }

                ExecuteFile(leftFileSpeech.uploadFile.attFilePath, leftFileSpeech.uploadFile.attName, leftFileSpeech.uploadFile.attSize, leftFileSpeech.uploadFile.attId, leftFileSpeech.messageId, FileDownType.DOWNFILE);
            }
            else if (((Image)sender).Tag.GetType() == typeof(RightFileSpeech))
            {
                RightFileSpeech rightFileSpeech = ((Image)sender).Tag as RightFileSpeech;

                if (rightFileSpeech == null || rightFileSpeech.uploadFile == null)
                {
                    Logger.writeWarn("ChatWindow/DownFileName_MouseLeftButtonUp Invalid RightFileSpeech Item");
                    return;
                }

                if (StringUtil.isNotEmpty(rightFileSpeech.uploadFile.photoSmallFullPath) && StringUtil.isNotEmpty(rightFileSpeech.uploadFile.attId))
                {
                    ShowImageViewWindow(rightFileSpeech.messageId);
                    return;
                }

                ExecuteFile(rightFileSpeech.uploadFile.attFilePath, rightFileSpeech.uploadFile.attName, rightFileSpeech.uploadFile.attSize, rightFileSpeech.uploadFile.attId, rightFileSpeech.messageId, FileDownType.UPFILE);
            }
        }

        private void ShowImageViewWindow(string messageId)
        {
            // The history controller returns the image items and writes the index of the clicked
            // message into selectedIndex. The viewer opens at that index.
            int selectedIndex = 0;
            List<ImageViewerItem> inputData = chatHistoryController.FilterImageItems(messageId, ref selectedIndex);
            ImageViewerWindowManager imageViewerWindowManager = new ImageViewerWindowManager();
            imageViewerWindowManager.ShowImageViewerWindow(this, inputData, selectedIndex, mDataCtx.mChatType, Tag as string, Properties.Resources.LAB_IMAGE_VIEWER, chatUserSeq);
        }

        /**
         * 채팅창을 비활성화 한다.
         */
        private void BaseWindow_Deactivated(object sender, EventArgs e)
        {
            // Only clears the flag; flashing and deferred confirms read it.
            isWindowActivated = false;
        }

        #region SendMessageArea Event

        private void _SendMessageBox_PreviewDragEnter(object sender, DragEventArgs e)
        {
            // Every drag is accepted so the drop handler can decide by data type.
            e.Effects = DragDropEffects.All;
            e.Handled = true;
        }

        private void _SendMessageBox_PreviewDrop(object sender, DragEventArgs e)
        {
            // Files are handled first and end the handler. They are ignored while the box is
            // disabled, and more than 40 are refused with a message. The rest go through the same
            // size check as File_Click, except that the partial-send prompt leaves out the detail
            // message.
            Object objData = e.Data.GetData(DataFormats.FileDrop);
            if (objData != null)
            {
                if (_SendMessageBox.IsEnabled
                    && ((string[])objData).Count() > 0)
                {
                    if (((string[])objData).Count() > 40)
                    {
                        GOMsgBox.Show(Properties.Resources.ALERT_MAX_OVER_DROP, this);
                    }
                    else
                    {
                        string message = "";
                        int result = SendMessageMgt.ValidAttachFileSize(((string[])objData), ref message);
                        if (result == 1)
                        {
                            foreach (String path in ((string[])objData))
                            {
                                SendMessageManager.SendFileEnQueue(path, chatUserSeq);
                                System.Threading.Thread.Sleep(100);
                            }
                        }
                        else if (result == -1)
                        {
                            GOMsgBox.Show(string.Format(Properties.Resources.MSG_CHAT_ATT_MAX_SIZE, ApplicationCommonData.data.functionPolicy.chatPolicy.MaxAttachSize), this);
                        }
                        else
                        {
                            bool? showResult = GOMsgBox.Show(Properties.Resources.LAB_ALIM, string.Format(Properties.Resources.MSG_CHAT_MULTI_ATT_MAX_SIZE, ApplicationCommonData.data.functionPolicy.chatPolicy.MaxAttachSize), MsgBoxButtonType.YESNO, this);
                            if (showResult.Value)
                            {
                                foreach (String path in ((string[])objData))
                                {
                                    if (SendMessageMgt.ValidAttachFileSize(path))
                                    {
                                        SendMessageManager.SendFileEnQueue(path, chatUserSeq);
                                        System.Threading.Thread.Sleep(100);
                                    }
                                }

                            }
                        }
                    }
                }
                return;
            }

            // A dragged person entry of one of the three person types is invited unless the room
            // was left. A department cannot be invited and shows an alert instead. A dragged list
            // of persons is invited as a whole.
            objData = e.Data.GetData(typeof(OrgaPersonViewModel));
            if (objData != null) /* personal drop*/
            {
                if (objData.GetType() == typeof(OrgaPersonViewModel) 
                    || objData.GetType() == typeof(OrgaFavViewModel) 
                    || objData.GetType() == typeof(SearchOrgaPersonViewModel))
                {
                    if (!IsLeaveRoom) { ChatMemberManager.InvitedChatMemberFromDrop((OrgaPersonViewModel)objData); }
                    return;
                }
            }

            if (objData != null
                                && (objData.GetType() == typeof(OrgaDepartmentViewModel)))
            {
                GOMsgBox.Show(Properties.Resources.ALERT_NOT_INVITED_DEPT, this);
                return;
            }

            objData = e.Data.GetData(typeof(List<OrgaPersonViewModel>));
            if (objData != null) /* 대표 검색 기능 추가 2016.05.13 */
            {
                ChatMemberManager.InvitedChatMemberFromDrop((List<OrgaPersonViewModel>)objData);
            }
        }

        private void SendMessageBox_OnPaste(object sender, DataObjectPastingEventArgs e)
        {
            // Pasting marks send as default, so the next Enter sends the pasted text.
            _SendButton.IsDefault = true;
        }

        /// <summary>
        /// Keyboard state for Enter handling. Shift is tracked for the left Shift key only.
        /// IsEnterKeyDown marks an Enter press within the current key cycle. IsEnterDelay marks
        /// that Shift was released while Enter was still down.
        /// </summary>
        private bool isShiftKeyPress = false;
        private bool IsEnterKeyDown = false;    // 마지막에 엔터를 뗐는지 판단
        private bool IsEnterDelay = false;

        private void SendMessageBox_KeyDown(object sender, KeyEventArgs e)
        {
            // Only left Shift is tracked; while it is held, Enter does not send.
            if (e.Key == Key.LeftShift)
            {
                isShiftKeyPress = true;
            }
        }

        private void _SendMessageBox_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            // On Enter, send default is set again from the trimmed text. The message is then sent,
            // with any emoticon preview first, unless Shift is held or sending is disabled.
            lock (sender)
            {
                if (e.Key == Key.Return)
                {
                    IsEnterKeyDown = true;

                    if (_SendMessageBox.Text.Trim().Length > 0)
                    {
                        _SendButton.IsDefault = true;
                    }
                    else
                    {
                        _SendButton.IsDefault = false;
                    }
                }

                if (e.Key == Key.Return && _SendButton.IsEnabled && !isShiftKeyPress)
                {
                    SendEmoticonPreview();
                    SendMessage(_SendMessageBox.Text.ToString());
                }
            }
        }

        private void _SendMessageBox_PreviewKeyUp(object sender, KeyEventArgs e)
        {
            lock (sender)
            {
                // Releasing Shift while Enter is still down sets IsEnterDelay, which keeps the
                // following Enter key-up from clearing the box.
                if (e.Key == Key.LeftShift)
                {
                    isShiftKeyPress = false;

                    if (IsEnterKeyDown)
                    {
                        IsEnterDelay = true;
                    }
                    else
                    {
                        IsEnterDelay = false;
                    }
                }

                if (e.Key == Key.Return)
                {
                    // On Enter release, default is set again from the text stripped of CR, LF and
                    // tab. If that leaves nothing after a plain Enter, the box is cleared so the
                    // line break typed by Enter does not remain.
                    String text = _SendMessageBox.Text.Trim();

                    text = text.Replace("\n", string.Empty);
                    text = text.Replace("\r", string.Empty);
                    text = text.Replace("\t", string.Empty);

                    if (text.Length > 0)
                    {
                        _SendButton.IsDefault = true;
                    }
                    else
                    {
                        _SendButton.IsDefault = false;
                    }

                    if (_SendButton.IsEnabled && !isShiftKeyPress && IsEnterKeyDown && !IsEnterDelay && !_SendButton.IsDefault)
                    {
                        _SendMessageBox.Text = "";
                        _SendButton.IsDefault = false;
                    }

                    IsEnterDelay = false;       // Keyup 입력 이벤트 종료 후 초기화
                    IsEnterKeyDown = false;
                }
            }
        }

        #endregion

        #region ChatHistory Event

        private void PreeChatHistory_Click(object sender, RoutedEventArgs e)
        {
            chatHistoryController.MoreChatHistory(chatUserSeq);    //기본값 OrderbyDesc
        }

        private void NextChatHistory_Click(object sender, RoutedEventArgs e)
        {
            // The button Tag says where the next page comes from. HISTORY pages forward through
            // the expanded history; any other source asks the search controller for its next page.
            // Errors are logged.
            NextChatHistory tag = (NextChatHistory)((Button)sender).Tag;
            try
            {
                //검색모드에서 next btn 눌렀을 때의 처리
                if (String.Equals(NextChatHistoryType.HISTORY.ToString(), tag.source, StringComparison.OrdinalIgnoreCase))
                {
                    //HISTORY - source 일때는 확장된 상태에서 다운했을 때
                    chatHistoryController.RangeChatHistoryNextPage(chatUserSeq);       //기본값 OrderbyAsc
                }
                else
                {
                    chatHistorySearchController.GetNextPage();
                }
            }
            catch (Exception e1)
            {
                Logger.writeError("ChatWindow/NextChatHistory Exception ", e1.Message);
            }
        }

        #endregion

        #region ExtendIcon Event

        private void BaseWindow_Closed(object sender, EventArgs e)
        {
            // Releases the managers and stops the capture worker. Unless the close came from
            // logout, the recent-chat list is refreshed with the chat type name followed by
            // ChatSeq (for example "room" and "123" give "room123"), and the taskbar notice is
            // updated.
            ChatMemberManager.DestroyMgt();
            chatHistoryController.DestroyMgt();

            CloseCaptureLayer();

            if (!isLogoutEvent(EventTag))
            {
                ChatEventHandler.Instance().notyReflashRecentChatPage(mDataCtx.mChatType + "" + mDataCtx.ChatSeq);
                TaskBarNotiEventHandler.Instance().MyNewUpdateEvent(null);
            }
        }

        private Boolean isLogoutEvent(Object tag)
        {
            // True only when the tag text equals LOGOUT, ignoring case; a null or empty tag gives
            // false.
            Boolean result = false;
            if (StringUtil.isNotEmpty(tag))
            {
                if (string.Equals(LogoutType.LOGOUT.ToString(), tag.ToString(), StringComparison.OrdinalIgnoreCase))
                {
                    result = true;
                }
            }

            return result;
        }

        private void UserImage_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the header image opens the partner's or the publisher's profile. In a room
            // it switches the member column between hidden and 130 wide.
            if (mDataCtx.mChatType == ChatType.single)
            {
                String[] mData = { mDataCtx.ChatSeq };
                BaseWindow.ShowActiveSingleWindow(typeof(IndividualProfileWindow), mDataCtx.ChatSeq, mData);
            }
            else if (mDataCtx.mChatType == ChatType.pubsub)
            {
                String[] mData = { mDataCtx.PubsubUserSeq };
                BaseWindow.ShowActiveSingleWindow(typeof(IndividualProfileWindow), mDataCtx.PubsubUserSeq, mData);
            }
            else if (mDataCtx.mChatType == ChatType.room)
            {
                _MemberLayout.Width = _MemberLayout.ActualWidth > 0 ? new GridLength(0) : new GridLength(MEMBER_LAYOUT_DEFAULT_WIDTH);
            }
        }

        #endregion

        #region Member Layout Event

        /**
         * Member Event Handler
         */
        private void ChatMember_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            // Copies the clicked member row's Tag to the first two items of the member context
            // menu. The menu click handlers read it back from their MenuItem.
            ListBox ChatMemberListBox = (ListBox)FindResource("MemberList");
            ContextMenu menu = ChatMemberListBox.Resources["RoomMemberContextMenu"] as ContextMenu;

            ((MenuItem)menu.Items[0]).Tag = ((Grid)sender).Tag;
            ((MenuItem)menu.Items[1]).Tag = ((Grid)sender).Tag;
            ChatMemberListBox.ContextMenu = menu;
        }

        private void Profile_ContextMenuClick(object sender, RoutedEventArgs e)
        {
            // Opens the profile of the member carried in the menu item's Tag; any other Tag is
            // ignored.
            if (((MenuItem)sender).Tag != null
                && ((MenuItem)sender).Tag.GetType() == typeof(ChatMemberModelItem))
            {
                string seq = ((ChatMemberModelItem)((MenuItem)sender).Tag).memberSeq;
                String[] mData = { seq };
                BaseWindow.ShowActiveSingleWindow(typeof(IndividualProfileWindow), seq, mData);
            }
        }

        private void RoomKickout_ContextMenuClick(object sender, RoutedEventArgs e)
        {
            if (((MenuItem)sender).Tag != null
                && ((MenuItem)sender).Tag.GetType() == typeof(ChatMemberModelItem))
            {
                ChatMemberModelItem memberInfo = (ChatMemberModelItem)((MenuItem)sender).Tag;

                // In a room not yet created, the member is removed from the local pre-chat list
                // only. In an existing room the user confirms and a kickout is sent, and only
                // failures are shown here.
                if (mDataCtx.mChatType == ChatType.room && StringUtil.isEmpty(mDataCtx.ChatSeq))
                {
                    ChatMemberManager.RemovePreChatMemberByView(memberInfo.memberSeq);
                }
                else
                {
                    string message = string.Format(Properties.Resources.KICKOUT_PRE_ALERT, memberInfo.memberName, memberInfo.jobTitle);

                    bool? result = GOMsgBox.Show(Properties.Resources.LAB_ALIM, message, MsgBoxButtonType.YESNO, this);
                    if (result.Value)
                    {
                        ChatWorker worker = new ChatWorker();
                        worker.CommandComplete += delegate (CommandResultTO obj) {
                            CommandResultTO completeObject = obj;
                            if (!GOExCode.SUCCESS.Equals(completeObject.code))
                            {
                                GOMsgBox.Show(completeObject, this);
                            }
                        };
                        worker.RoomKickoutCommand(mDataCtx.ChatSeq, chatUserSeq, memberInfo.memberSeq);
                    }
                }
            }
            else
            {
                Logger.writeError("RoomKickout_ContextMenuClick Tag is not ChatMemberModelItem " + ((MenuItem)sender).Tag);
            }
        }

        /// <summary>
        /// Chat Member Double Click Action Event
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ChatMember_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A double-click opens a one-to-one chat with that member. The chat is keyed by the
            // unique name built from chat type, member seq and the own id.
            if (e.ChangedButton == MouseButton.Left && e.ClickCount == 2)
            {
                if (((Grid)sender).Tag != null
                    && ((Grid)sender).Tag.GetType() == typeof(ChatMemberModelItem))
                {
                    ChatWindowArg chatArg = new ChatWindowArg();
                    chatArg.parent = this;
                    chatArg.openType = ChatWindowOpenType.USER;
                    chatArg.chatType = ChatType.single;
                    chatArg.chatSeq = ((ChatMemberModelItem)((Grid)sender).Tag).memberSeq;
                    chatArg.name = ((ChatMemberModelItem)((Grid)sender).Tag).memberName;
                    chatArg.jobTitle = ((ChatMemberModelItem)((Grid)sender).Tag).jobTitle;
                    chatArg.thumbNailPath = ((ChatMemberModelItem)((Grid)sender).Tag).memberImage;
                    chatArg.userId = ApplicationCommonData.data.My.UserId;

                    BaseWindow.ShowActiveSingleWindow(typeof(ChatWindow), ChatWindowManager.GetChatWindowUniqueName(chatArg.chatType, chatArg.chatSeq, chatArg.userId), chatArg);
                }
            }
        }

        #endregion

        protected override void EscCloseEvent(object sender, KeyEventArgs e)
        {
            // Esc closes through the same transfer check as the close button.
            if (ProcessClose())
            {
                this.Close();
            }
        }

        private void BaseWindow_ContentRendered(Object sender, EventArgs e)
        {
            // Only windows the user opened take activation and focus, so EVENT windows do not take
            // activation or focus here.
            if (mOpenType.Equals(ChatWindowOpenType.USER))
            {
                Activate();
                Focus();
            }
        }

        private void RightSpeechGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Handles a click on a sent bubble. A failed text message without a file offers retry
            // or delete. Retry queues the text again under its cid; delete removes it from the
            // database and the view.
            System.Type type = ((Grid)sender).Tag.GetType();
            if (type == typeof(RightTextSpeech) || type == typeof(RightFileSpeech) || type == typeof(RightEmoticonSpeech))
            {
                RightTextSpeech TextSpeech = (RightTextSpeech)((Grid)sender).Tag;
                if (TextSpeech.uploadFile == null && TextSpeech.SendState == SendMessageStatus.Fail)
                {
                    GOMsgBox Result = GOMsgBox.ShowRetry(Properties.Resources.LAB_ALIM, Properties.Resources.ALERT_CHAT_RETRY,
                        MsgBoxButtonType.RETRYDEL, this);
                    Result.ShowDialog();
                    if (Result.RetryDelResult == GOMsgBox.RETRYDELRESULT_RETRY)
                    {   //재전송
                        this.SendMessageManager.RetrySendMessageEnQueue(TextSpeech.cid, TextSpeech.message, chatUserSeq);
                    }
                    else if (Result.RetryDelResult == GOMsgBox.RETRYDELRESULT_DEL)
                    {   //실패 메시지 삭제 - 디비와 UI
                        this.chatHistoryController.RemoveSendFailMessage(TextSpeech.cid);
                    }
                }
            }

        }

        #region ChatHistoryHiddenView

        private void _HiddenChatGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // In search mode the banner reloads the normal history. Otherwise the banner is hidden
            // and the view jumps to the newest message.
            if (chatHistoryController.isSearchMode())
            {
                chatHistoryController.InitializeChatHistory(chatUserSeq);
            }
            else
            {
                _HiddenChatGrid.Visibility = Visibility.Collapsed;
                MoveScrollBottom();
            }
        }

        /// <summary>
        /// 최근 대화내용 버튼
        /// 검색모드 일때,
        /// history를 reset 하고
        /// 최근 메시지를 표시함.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void moveRecentChatBtn_Click(object sender, RoutedEventArgs e)
        {
            // Leaves a search range by reloading history from the latest messages.
            chatHistoryController.InitializeChatHistory(chatUserSeq);
        }

        /// <summary>
        /// ChatHistory History View의 스크롤을 Bottom으로 이동함.
        /// </summary>
        private void MoveScrollBottom()
        {
            ScrollViewer mScrollViewer = ControlUtil.GetScrollVeiwerFromTreeView(_chatHistory);
            if (mScrollViewer != null)
            {
                mScrollViewer.ScrollToEnd();
            }
        }

        #endregion

        #region TitleButton

        /// <summary>
        /// ChatWindow의 메뉴버튼이 SetOnTitleButton인데, 이벤트 등록을 하는 공통의 ChatContextMenuManager 에서 하지 않고, 각각의 ChatWindow에서 하는 이유는 ChatWindow의 하나의 Window에서 진행되는 issue 를 Handling 하기 위함이다.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>

        private void TitleButton_Click(object sender, RoutedEventArgs e)
        {
            // Anchors the menu to the title button and opens it below.
            _ChatContextMenuButton.ContextMenu.PlacementTarget = _ChatContextMenuButton;
            _ChatContextMenuButton.ContextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;
            _ChatContextMenuButton.ContextMenu.IsOpen = true;
        }

        #endregion

        #region Capture

        private void _CaptureButton_Click(object sender, RoutedEventArgs e)
        {
            // Opens the capture layer only when it is closed. The snipping helper runs first and
            // blocks until it exits; if it fails, the layer stays hidden and a not-found message
            // is shown. A clipboard polling worker starts only when none exists.
            if (_CaptureLayer.Visibility == Visibility.Collapsed)
            {
                _CaptureImageLayer.Visibility = Visibility.Collapsed;
                _CaptureNone.Visibility = Visibility.Visible;

                try
                {
                    startSnippingTool();

                    _CaptureLayer.Visibility = Visibility.Visible;

                    if (mCaptureClipboardDetectWorker == null)
                    {
                        isWorkerCancel = false;
                        mCaptureClipboardDetectWorker = new BackgroundWorker();
                        mCaptureClipboardDetectWorker.DoWork += new DoWorkEventHandler(run);
                        mCaptureClipboardDetectWorker.WorkerReportsProgress = true;
                        mCaptureClipboardDetectWorker.ProgressChanged += new ProgressChangedEventHandler(processReport);
                        mCaptureClipboardDetectWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(processComplete);
                        mCaptureClipboardDetectWorker.RunWorkerAsync();
                    }
                }
                catch (Exception ex)
                {
                    Logger.writeError("Capture Excute Error ", ex.Message);
                    GOMsgBox.Show(Properties.Resources.MSG_NOT_FOUND_SNIPPING, this);
                }
            }
        }

        private void _HiddenChatCloseButton_Click(object sender, RoutedEventArgs e)
        {
            _HiddenChatGrid.Visibility = Visibility.Collapsed;
        }

        private void startSnippingTool()
        {
            ProcessStartInfo ProcessInfo;
            Process Process;

            // Starts the helper without a window and reads its whole standard output, which waits
            // until the process closes it. Output containing "exception" is raised as an exception
            // for the caller.
            ProcessInfo = new ProcessStartInfo("SnippingToolGate.exe");
            ProcessInfo.UseShellExecute = false;
            ProcessInfo.CreateNoWindow = true;
            ProcessInfo.RedirectStandardOutput = true;
            ProcessInfo.RedirectStandardInput = false;
            using (Process = Process.Start(ProcessInfo))
            {
                using (StreamReader reader = Process.StandardOutput)
                {
                    string result = reader.ReadToEnd();
                    if (result.Contains("exception"))
                    {
                        throw new Exception(result);
                    }
                }
            }
        }

        private void run(object sender, DoWorkEventArgs e)
        {
            // 캡처 레이어를 닫거나 다시 열면 (새 worker) 이 worker 는 멈춘다
            BackgroundWorker worker = (BackgroundWorker)sender;
            // ReportProgress(0) carries no data; each report just runs processReport on the UI
            // thread, about once a second.
            while (!isWorkerCancel && worker == mCaptureClipboardDetectWorker)
            {
                worker.ReportProgress(0);
                System.Threading.Thread.Sleep(1000);
            }
        }

        /// <summary>
        /// The current polling worker, null when no capture layer is open. isWorkerCancel ends any
        /// loop still running.
        /// </summary>
        private BackgroundWorker mCaptureClipboardDetectWorker = null;
        private bool isWorkerCancel = false;

        private void processReport(object sender, ProgressChangedEventArgs e)
        {
            // Runs on the UI thread through ProgressChanged. A clipboard image is shown in the
            // capture layer and kept for sending. The clipboard is then cleared so the same image
            // is not taken twice, and errors clear it too.
            if (Clipboard.ContainsImage())
            {
                try
                {
                    _CaptureImageLayer.Visibility = Visibility.Visible;
                    _CaptureNone.Visibility = Visibility.Collapsed;
                    mCaptureBitmapSource = Clipboard.GetImage();
                    _CaptureImage.Source = mCaptureBitmapSource;
                    Clipboard.Clear();
                }
                catch (Exception ex)
                {
                    Logger.writeError("Capture/processReport exception " + ex.Message);
                    Clipboard.Clear();
                }
            }
        }

        private void processComplete(object sender, RunWorkerCompletedEventArgs e)
        {
            if (Logger.isDebug()) Logger.writeDebug("mCaptureClipboardDetectWorker/processComplete");
        }

        /// <summary>
        /// The last captured image, saved to a file when the capture is sent.
        /// </summary>
        private BitmapSource mCaptureBitmapSource = null;

        private void CloseCaptureLayer()
        {
            // Stopping is cooperative: the flag and the null field end the polling loop at its
            // next check. The layer is hidden only when a worker existed.
            isWorkerCancel = true;
            if (mCaptureClipboardDetectWorker != null)
            {
                mCaptureClipboardDetectWorker.Dispose();
                mCaptureClipboardDetectWorker = null;
                _CaptureLayer.Visibility = Visibility.Collapsed;
            }
        }

        private void _CaptureCloseButton_Click(object sender, RoutedEventArgs e)
        {
            CloseCaptureLayer();
        }

        private void _CaptureImageSendButton_Click(object sender, RoutedEventArgs e)
        {
            // The capture is saved as a JPEG under a clipboard file name. It is sent like an
            // attached file if it passes the size check; otherwise the maximum-size message is
            // shown.
            CloseCaptureLayer();

            string tempPath = FileUtil.GetClipboardSaveFileName();
            ImageUtil.BitmapSourceSaveJpg(tempPath, mCaptureBitmapSource);
            string message = "";
            if (SendMessageMgt.ValidAttachFileSize(tempPath, ref message))
            {
                SendMessageManager.SendFileEnQueue(tempPath, chatUserSeq);
            }
            else
            {
                GOMsgBox.Show(string.Format(Properties.Resources.MSG_CHAT_ATT_MAX_SIZE, ApplicationCommonData.data.functionPolicy.chatPolicy.MaxAttachSize), this);
            }
        }
        #endregion

        #region Convenience Function
        private void _InvitedButton_Click(object sender, RoutedEventArgs e)
        {
            Invited_Click(sender);
        }

        /// <summary>
        /// 화상회의 호출 시 buddySeq가 있어도 대화방으로 호출하지 않고 개별 호출하는 오류 수정
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void _ConferencButton_Click(object sender, RoutedEventArgs e)
        {
            // A chat without a ChatSeq is first created on the server, with the pre-chat members
            // or with a null list when there are none. On success the new room seq is registered
            // and the conference opens; failures are shown.
            if(mDataCtx.ChatSeq == null || mDataCtx.ChatSeq.Equals(""))
            {
                List<ChatMemberModelItem> list = null;
                if (ChatMemberManager.mPreChatMembers != null)
                {
                    list = new List<ChatMemberModelItem>();
                    foreach (ChatMemberModelItem member in ChatMemberManager.mPreChatMembers.items)
                    {
                        list.Add(member);
                    }
                }
                

                ChatWorker worker = new ChatWorker();
                worker.CommandComplete += delegate (CommandResultTO obj) {
                    CommandResultTO completeObject = obj;
                    if (GOExCode.SUCCESS.Equals(completeObject.code))
                    {
                        CreateRoomTO chatWindowModel = completeObject.obj as CreateRoomTO;
                        UpdateCreateRoomChatWindow(chatWindowModel.data.roomSeq);
                        OpenConference();
                    }
                    else
                    {
                        GOMsgBox.Show(completeObject, this);
                    }
                };
                worker.CreateRoomCommand(list);
            }
            else
            {
                OpenConference();
            }
        }
        
        /// <summary>
        /// 화상회의를 연다
        /// </summary>
        private void OpenConference()
        {
            string startUrl = UrlManager.APP_CONFERENCE_CREATE;
            string addurl = string.Empty;
            
            // Adds one buddySeq parameter for each current member. For a room with seq 77 and
            // members A and B, the query is ?roomId=77&buddySeq=A&buddySeq=B; other chats get
            // ?buddySeq=A&buddySeq=B. The whole URL is encoded and wrapped with the current
            // company id before the shell opens it.
            foreach (GroupViewModel x in ChatMemberManager.GetCurrentChatMemberList())
            {
                if (addurl == string.Empty)
                {
                    addurl = "buddySeq=" + x.UserInfo.UserId;
                }
                else
                {
                    addurl = addurl + "&buddySeq=" + x.UserInfo.UserId;
                }
            }
            if (mDataCtx.mChatType == ChatType.room)
            {
                startUrl = startUrl + "?roomId=" + mDataCtx.ChatSeq + "&" + addurl;
            }
            else
            {
                startUrl = startUrl + "?" + addurl;
            }
            startUrl = ControlUtil.getGOGateURL(StringUtil.UrlEncode(startUrl), ApplicationCommonData.data.CurruntCompany.CompanyId);
            Process.Start(startUrl);
        }
                
        #region attachFileTogether
        private void attachFileBtn_Click(object sender, RoutedEventArgs e)
        {
            // Attaching needs a chat that already exists; isAfterMakeChatRoom shows an alert
            // otherwise.
            if (isAfterMakeChatRoom())
            {
                //File Attached window 띄움
                AttachFileWindowManager attachFileWindowManager = new AttachFileWindowManager();
                attachFileWindowManager.ShowAttachFileWindow(this, mDataCtx, Properties.Resources.LAB_ATTACH_FILE_TOGETHER, chatUserSeq);
            }
        }

        private void attachImageBtn_Click(object sender, RoutedEventArgs e)
        {
            if (isAfterMakeChatRoom())
            {
                //Image attach
                AttachImageWindowManager attachImageWindowManager = new AttachImageWindowManager();
                attachImageWindowManager.ShowAttachImageWindow(this, mDataCtx, Properties.Resources.LAB_ATTACH_IMAGE_TOGETHER, chatUserSeq);
            }
        }

        /// <summary>
        /// 일대일 대화방만 각 방별 알림설정처리 가능
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void eachAlrimSettingBtn_Click(object sender, RoutedEventArgs e)
        {
            if (isAfterMakeChatRoom())
            {
                // Flips the push setting for this chat only.
                chatHistoryController.SetEachChatAlrimSetting(chatUserSeq, !mDataCtx.PushSetting);
            }
        }

        /// <summary>
        /// 생성되지 않은 방의 경우의 예외처리
        /// </summary>
        /// <returns></returns>
        private Boolean isAfterMakeChatRoom()
        {
            // An empty ChatSeq means the chat exists only locally, so the user is told and the
            // caller stops.
            if (StringUtil.isEmpty(mDataCtx.ChatSeq))
            {
                GOMsgBox.Show(Properties.Resources.ALERT_MAKING_ROOM_YET, this);
                return false;
            }
            return true;
        }
        #endregion
        #endregion

        #region Emoticon
        /// <summary>
        /// The emoticon picked in the emoticon window and waiting in the preview strip; null when
        /// nothing is pending.
        /// </summary>
        private EmoticonItem mEmoticonPreviewItem = null;

        private void _EmoticonPreviewGrid_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SendEmoticonPreview();
        }

        private void SendEmoticonPreview()
        {
            // Sends a pending emoticon as a message holding its name and closes the emoticon
            // window. The preview is cleared in every case, so with nothing pending this only
            // hides the strip.
            if (mEmoticonPreviewItem != null)
            {
                SendMessageManager.SendMessageEnQueue(mEmoticonPreviewItem.emoticonName, chatUserSeq);
                if (emoticonWindow != null)
                {
                    emoticonWindow.Close();
                }
            }
            mEmoticonPreviewItem = null;
            _EmoticonPreviewGrid.Visibility = Visibility.Collapsed;
        }

        public void SendEmoticon(EmoticonItem item)
        {
            // Called by the emoticon window. The pick is shown as a preview and sent on the next
            // preview click, Enter or send button.
            mEmoticonPreviewItem = item;
            mDataCtx.EmoticonPreviewImage = mEmoticonPreviewItem.filePath;
            _EmoticonPreviewGrid.Visibility = Visibility.Visible;
        }

        private void _EmoticonPreviewCloseButton_Click(object sender, RoutedEventArgs e)
        {
            // Drops the preview without sending it.
            mEmoticonPreviewItem = null;
            _EmoticonPreviewGrid.Visibility = Visibility.Collapsed;
        }

        private void _EmoticonButton_Click(object sender, RoutedEventArgs e)
        {
            Emoticon_Click(sender);
        }

        private EmoticonWindow emoticonWindow;

        private void Emoticon_Click(Object sender)
        {
            // Toggles the emoticon window. If the field is null or the window has no presentation
            // source, as after it was closed, a new window owned by this one is shown. A window
            // that is already shown is closed.
            if (emoticonWindow == null || PresentationSource.FromVisual(emoticonWindow) == null)
            {
                emoticonWindow = new EmoticonWindow(this);
                emoticonWindow.Owner = this;
                emoticonWindow.mParentWindow = this;
                emoticonWindow.Show();
            }
            else
            {
                emoticonWindow.Close();
            }
        }
        #endregion

        #region Search
        private void _SearchLayer_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (_SearchLayer.Visibility == Visibility.Visible)
            {
                // Focus is deferred to Render priority, so the text box is visible and laid out
                // when it gets focus.
                this.Dispatcher.BeginInvoke(new Action(() =>
                {
                    Keyboard.Focus(_SearchTextBox);
                }), DispatcherPriority.Render);
            }
        }

        private void _SearchTextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                // Enter and the search button both search the history for the text in the box.
                chatHistorySearchController.SearchHistory(_SearchTextBox.Text.ToString());
            }
        }

        private void _SearchButton_Click(object sender, RoutedEventArgs e)
        {
            chatHistorySearchController.SearchHistory(_SearchTextBox.Text.ToString());
        }

        private void _Search_Click(object sender, RoutedEventArgs e)
        {
            _SearchLayer.Visibility = Visibility.Visible;
            _SearchContentLayer.Visibility = Visibility.Visible;
        }

        private void _SearchLayerClose_Click(object sender, RoutedEventArgs e)
        {
            _SearchLayer.Visibility = Visibility.Collapsed;
            _SearchContentLayer.Visibility = Visibility.Collapsed;
        }

        private void SearchItem_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            _SearchLayer.Visibility = Visibility.Collapsed;
            _SearchContentLayer.Visibility = Visibility.Collapsed;

            SearchResult tag = (SearchResult)((ContentControl)sender).Tag;

            // Opening a result closes the search layer and loads history centered on that message.
            chatHistoryController.RangeChatHistory(ChatHistoryRangeArrow.center, tag.messageId, chatUserSeq);
        }

        private void _SearchTextBox_TextChangeEvent(object sender, TextChangedEventArgs e)
        {
            // Only an emptied box triggers a search here; typing does not search until Enter or
            // the button is pressed.
            if (_SearchTextBox.Text == null || _SearchTextBox.Text.Count() == 0)
            {
                chatHistorySearchController.SearchHistory(_SearchTextBox.Text.ToString());
            }
        }

        #endregion
    }
}
