/*
 * Keeps the member list shown in the chat window's MemberList and changes the members of a room.
 * Before a room exists the list is built locally from my entry plus mPreChatMembers; once ChatSeq
 * is set it loads from the server, and PRESENCE messages then add or remove single entries without
 * reloading. Invitations from GroupWindow or organization drops either open a new room window from
 * a one-to-one chat, extend mPreChatMembers, or send an invite to the server. Adding and inviting
 * skip my own accounts, found through GroupCompany.ExistGroupInUser, and people already present.
 * ShowLive and SetTitle keep MemberCount and the title in step with the list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using GroupOffice.Chat.Model;
using GroupOffice.Chat.TransObject;
using GroupOffice.Chat.Worker;
using GroupOffice.Common;
using GroupOffice.Common.BaseWindow;
using GroupOffice.Config;
using GroupOffice.Define;
using GroupOffice.Member;
using GroupOffice.Member.Model;
using GroupOffice.Organization.Model;
using GroupOffice.Util;

namespace GroupOffice.Chat
{
    /// <summary>
    /// 대화방 멤버 목록 (MemberList): 아직 만들지 않은 대화방은 고른 멤버 (mPreChatMembers), 있는 대화방은 서버의 멤버.
    /// 초대 (GroupWindow, 조직도에서 끌어 놓기), PRESENCE 메시지의 들어옴/나감/내보냄
    /// </summary>
    public class ChatMemberMgt
    {
        /// <summary>
        /// Owning window; its data context holds ChatSeq, the chat type, the member count, the room
        /// label and the title.
        /// </summary>
        private readonly ChatWindow parent;
        /// <summary>
        /// Bound in the constructor to the window's MemberList resource.
        /// </summary>
        private readonly ObservableCollection<ChatMemberModelItem> members = new ObservableCollection<ChatMemberModelItem>();
        /// <summary>
        /// Worker of the latest member load; answers from earlier workers are ignored, and
        /// DestroyMgt detaches it.
        /// </summary>
        private ChatWorker membersWorker;
        /// <summary>
        /// Set by the first ShowLive so later refreshes only update the title.
        /// </summary>
        private bool isLiveShown;

        /// <summary>
        /// 아직 만들지 않은 대화방의 멤버 (나는 빼고)
        /// </summary>
        public ChatMemberModel mPreChatMembers;

        public ChatMemberMgt(ChatWindow window)
        {
            this.parent = window;
            ((ListBox)window.FindResource("MemberList")).ItemsSource = members;
        }

        /// <summary>
        /// 멤버 목록을 채운다. 있는 대화방이면 서버에서 읽고, 내 계정이 멤버가 아니면 나간 대화방으로 둔다
        /// </summary>
        public void InitializeChatMemberList()
        {
            // No room yet: the list is rebuilt from scratch with my entry first, using the
            // window's chat user seq, then the pre-chat members.
            if (StringUtil.isEmpty(parent.mDataCtx.ChatSeq))
            {
                members.Clear();
                members.Add(new ChatMemberModelItem() { memberSeq = parent.GetChatUserSeq(), memberName = ApplicationCommonData.data.My.UserName });
                if (mPreChatMembers != null)
                {
                    foreach (ChatMemberModelItem item in mPreChatMembers.items)
                        members.Add(item);
                }
                ShowLive();
                return;
            }

            ChatWorker worker = new ChatWorker();
            // The new worker replaces any earlier one, so only the latest request may update the
            // list.
            membersWorker = worker;
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                if (worker != membersWorker)
                    return;
                membersWorker = null;

                ChatMembersTO to = result.obj as ChatMembersTO;
                if (!GOExCode.SUCCESS.Equals(result.code) || to == null || to.data == null)
                {
                    Logger.writeError("ChatMemberMgt/InitializeChatMemberList chatSeq=" + parent.mDataCtx.ChatSeq + ", code=" + result.code + ", message=" + result.message);
                    // Only 404 and 400 put the window into the left state; other failures keep the
                    // current list.
                    if ("404".Equals(result.code) || "400".Equals(result.code))
                        parent.SetLeaveChatWindow();
                    return;
                }

                members.Clear();
                string myAccount = null;
                // A null member list counts as empty, which leaves myAccount null and the room
                // treated as left.
                foreach (ChatMessageFrom member in to.data.members ?? new List<ChatMessageFrom>())
                {
                    members.Add(ToItem(member.userSeq, member.userName, member.userImg, member.userPosition));
                    // The first member that is one of my accounts gives the account whose company
                    // name is shown.
                    if (myAccount == null && ApplicationCommonData.data.GroupCompany.ExistGroupInUser(member.userSeq))
                        myAccount = member.userSeq;
                }
                parent.mDataCtx.RoomLabel = to.data.roomName ?? string.Empty;

                // None of my accounts is a member: the count still updates, but the window goes to
                // the left state without ShowLive.
                if (myAccount == null)
                {
                    parent.mDataCtx.MemberCount = members.Count;
                    parent.SetLeaveChatWindow();
                    return;
                }

                CompanyInfo company = ApplicationCommonData.data.GroupCompany.GetUserInCompanyInfo(myAccount);
                parent.SetCompanyName(company == null ? string.Empty : company.CompanyName, myAccount);
                ShowLive();
                // The menu switches to the live room type only when a menu manager exists.
                if (parent.ChatContextMenuManager != null)
                    parent.ChatContextMenuManager.SetChatContextMenuType(ChatContextMenuType.TYPE_MULTION);
            };
            worker.GetChatMembersCommand(ChatType.room, parent.mDataCtx.ChatSeq, parent.GetChatUserSeq());
        }

        /// <summary>
        /// 멤버 수와 제목. 보내기는 처음 (또는 나갔다 다시 들어왔을 때) 한 번 연다 (SetLiveChatWindow 는 입력 글을 지운다)
        /// </summary>
        private void ShowLive()
        {
            parent.mDataCtx.MemberCount = members.Count;
            if (!isLiveShown || parent.IsLeaveRoom)
            {
                isLiveShown = true;
                parent.SetLiveChatWindow();
            }
            else
            {
                SetTitle();
            }
        }

        private void SetTitle()
        {
            // Example: with MemberCount 3 and room label "Team", the title is
            // LAB_RECENT_MEMBERCOUNT formatted with 3, a space, then "Team".
            parent.mDataCtx.ChatTitle = string.Format(Properties.Resources.LAB_RECENT_MEMBERCOUNT, parent.mDataCtx.MemberCount) + " " + parent.mDataCtx.RoomLabel;
        }

        /// <summary>
        /// 지금 대화의 멤버 (나는 빼고), 사용자 선택 창 (GroupWindow) 에서 이미 있는 멤버로 (isConCreate)
        /// </summary>
        public List<GroupViewModel> GetCurrentChatMemberList()
        {
            List<GroupViewModel> list = new List<GroupViewModel>();
            // In a one-to-one chat, ChatSeq is the other person and becomes the single entry.
            if (parent.mDataCtx.mChatType == ChatType.single)
            {
                list.Add(ToGroupViewModel(parent.mDataCtx.ChatSeq, null, null));
            }
            else if (StringUtil.isEmpty(parent.mDataCtx.ChatSeq))
            {
                if (mPreChatMembers != null)
                {
                    foreach (ChatMemberModelItem item in mPreChatMembers.items)
                        list.Add(ToGroupViewModel(item.memberSeq, item.memberName, item.jobTitle));
                }
            }
            else
            {
                // In an existing room, every listed member except my accounts is returned.
                foreach (ChatMemberModelItem item in members)
                {
                    if (!ApplicationCommonData.data.GroupCompany.ExistGroupInUser(item.memberSeq))
                        list.Add(ToGroupViewModel(item.memberSeq, item.memberName, item.jobTitle));
                }
            }
            return list;
        }

        /// <summary>
        /// 1:1 에서 초대: 상대와 고른 사람들로 새 대화방 멤버
        /// </summary>
        public ChatMemberModel GetChatMembersFromGroupWindow(GroupWindow groupWindow)
        {
            ChatMemberModel model = new ChatMemberModel();
            // Current members come first, then the chosen people; AddMember drops duplicates and
            // my accounts, so someone already in the chat appears once.
            foreach (GroupViewModel item in GetCurrentChatMemberList())
                AddMember(model, item.UserInfo);
            foreach (GroupViewModel item in groupWindow.mDataCtx.SelectedGroupCollection)
                AddMember(model, item.UserInfo);
            return model;
        }

        /// <summary>
        /// 아직 만들지 않은 대화방에 고른 사람들을 더한다
        /// </summary>
        public void GetChatMembersFromGroupWindowAddPreChatMembers(GroupWindow groupWindow)
        {
            foreach (GroupViewModel item in groupWindow.mDataCtx.SelectedGroupCollection)
            {
                // Entries marked isConCreate are already members from GetCurrentChatMemberList and
                // are skipped.
                if (!item.isConCreate)
                    AddMember(mPreChatMembers, item.UserInfo);
            }
            // Rebuilding the local list also refreshes the count and the title.
            InitializeChatMemberList();
        }

        /// <summary>
        /// 있는 대화방에 고른 사람들을 초대한다 (목록은 PRESENCE 메시지로 바뀐다)
        /// </summary>
        public void InvitedRoomMember(GroupWindow groupWindow)
        {
            List<string> seqs = new List<string>();
            foreach (GroupViewModel item in groupWindow.mDataCtx.SelectedGroupCollection)
            {
                // Existing members and entries without user info are not invited.
                if (!item.isConCreate && item.UserInfo != null)
                    seqs.Add(item.UserInfo.UserId);
            }
            Invite(seqs);
        }

        public void InvitedChatMemberFromDrop(OrgaPersonViewModel member)
        {
            InvitedChatMemberFromDrop(new List<OrgaPersonViewModel>() { member });
        }

        /// <summary>
        /// 조직도에서 끌어 놓은 사람들: 1:1 이면 상대와 함께 새 대화방 창, 만들기 전 대화방이면 멤버에 더하고, 대화방이면 초대
        /// </summary>
        public void InvitedChatMemberFromDrop(List<OrgaPersonViewModel> dropped)
        {
            // Notice windows take no drops.
            if (parent.mDataCtx.mChatType == ChatType.pubsub)
                return;

            if (parent.mDataCtx.mChatType == ChatType.single)
            {
                ChatMemberModel model = new ChatMemberModel();
                foreach (GroupViewModel item in GetCurrentChatMemberList())
                    AddMember(model, item.UserInfo);
                foreach (OrgaPersonViewModel person in dropped)
                    AddMember(model, person.UserInfo);
                // A new room window opens only when the drop adds someone besides the partner.
                // Example: partner plus one dropped colleague gives 2 items; dropping only the
                // partner or myself leaves 1 and does nothing.
                if (model.items.Count > 1)
                {
                    ChatNewWindowArg arg = new ChatNewWindowArg();
                    arg.parent = parent;
                    arg.members = model;
                    BaseWindow.ShowActiveSingleWindow(typeof(ChatWindow), null, arg);
                }
            }
            else if (StringUtil.isEmpty(parent.mDataCtx.ChatSeq))
            {
                // With mPreChatMembers null, AddMember adds nothing, but the list is still
                // rebuilt.
                foreach (OrgaPersonViewModel person in dropped)
                    AddMember(mPreChatMembers, person.UserInfo);
                InitializeChatMemberList();
            }
            else
            {
                List<string> seqs = new List<string>();
                foreach (OrgaPersonViewModel person in dropped)
                {
                    if (person.UserInfo != null)
                        seqs.Add(person.UserInfo.UserId);
                }
                Invite(seqs);
            }
        }

        public void RemovePreChatMemberByView(string memberSeq)
        {
            if (mPreChatMembers == null)
                return;
            // Removes every entry with that seq, then rebuilds the shown list.
            mPreChatMembers.items.RemoveAll(item => item.memberSeq == memberSeq);
            InitializeChatMemberList();
        }

        /// <summary>
        /// 대화방 PRESENCE: 들어옴 (to), 나감 (from), 내보냄 (to). 내 계정이 다시 초대되면 목록을 다시 읽는다
        /// </summary>
        public void ProcChatMessageTO(ChatMessageTO cmto)
        {
            // Subtypes compare in upper case, with null as empty; any other subtype returns before
            // the count or the title change.
            string subtype = cmto.subtype == null ? string.Empty : cmto.subtype.ToUpper();
            if (ChatMessageTO.SUBTYPE_ROOMJOIN.Equals(subtype))
            {
                // When one of my accounts joins, for example after being invited back, the whole
                // list reloads, and ShowLive then leaves the left state.
                if (ApplicationCommonData.data.GroupCompany.ExistGroupInUser(cmto.to))
                {
                    InitializeChatMemberList();
                    return;
                }
                // Others are added once, with name and picture taken from the user map or, failing
                // that, the seq itself.
                if (FindMember(cmto.to) == null)
                    members.Add(ToItem(cmto.to, null, null, null));
            }
            else if (ChatMessageTO.SUBTYPE_ROOMLEAVE.Equals(subtype) && cmto.from != null)
            {
                // For an unknown seq FindMember gives null, and removing null leaves the
                // collection unchanged.
                members.Remove(FindMember(cmto.from.userSeq));
            }
            else if (ChatMessageTO.SUBTYPE_ROOMKICKOUT.Equals(subtype))
            {
                members.Remove(FindMember(cmto.to));
            }
            else
            {
                return;
            }

            parent.mDataCtx.MemberCount = members.Count;
            // A left window keeps its title; only the count changes.
            if (!parent.IsLeaveRoom)
                SetTitle();
        }

        public void DestroyMgt()
        {
            // Clears the pending load's callback and forgets the worker before the list is
            // emptied.
            if (membersWorker != null)
            {
                membersWorker.ClearCommandCompleteDelegate();
                membersWorker = null;
            }
            members.Clear();
        }

        private void Invite(List<string> seqs)
        {
            // Drops current members and my accounts; if nobody is left, no request is sent. The
            // shown list changes later through PRESENCE messages, not here.
            seqs.RemoveAll(seq => FindMember(seq) != null || ApplicationCommonData.data.GroupCompany.ExistGroupInUser(seq));
            if (seqs.Count == 0)
                return;

            ChatWorker worker = new ChatWorker();
            worker.CommandComplete += delegate (CommandResultTO result)
            {
                // Only failures are reported to the user.
                if (!GOExCode.SUCCESS.Equals(result.code))
                    GOMsgBox.Show(result, parent);
            };
            worker.InviteRoomMemberCommand(parent.mDataCtx.ChatSeq, parent.GetChatUserSeq(), seqs);
        }

        private ChatMemberModelItem FindMember(string memberSeq)
        {
            foreach (ChatMemberModelItem item in members)
            {
                if (item.memberSeq == memberSeq)
                    return item;
            }
            return null;
        }

        /// <summary>
        /// 나와 이미 있는 사람은 빼고 더한다
        /// </summary>
        private static void AddMember(ChatMemberModel model, UserInfoModel userInfo)
        {
            // A null model or user, my accounts and seqs already in the model are ignored.
            if (model == null || userInfo == null || ApplicationCommonData.data.GroupCompany.ExistGroupInUser(userInfo.UserId)
                || model.items.Exists(item => item.memberSeq == userInfo.UserId))
                return;
            model.items.Add(new ChatMemberModelItem()
            {
                memberSeq = userInfo.UserId,
                memberName = userInfo.Name,
                memberImage = userInfo.Thumbnail,
                jobTitle = userInfo.Position,
                userInfoModel = userInfo
            });
        }

        private static ChatMemberModelItem ToItem(string memberSeq, string name, string image, string position)
        {
            // Values given by the caller win; missing ones come from the user map, and the name
            // falls back to the seq itself.
            UserInfoModel userInfo = UserInfoOf(memberSeq);
            return new ChatMemberModelItem()
            {
                memberSeq = memberSeq,
                memberName = name ?? (userInfo == null ? memberSeq : userInfo.Name),
                memberImage = image ?? (userInfo == null ? null : userInfo.Thumbnail),
                jobTitle = position ?? (userInfo == null ? null : userInfo.Position),
                userInfoModel = userInfo
            };
        }

        private static GroupViewModel ToGroupViewModel(string memberSeq, string name, string position)
        {
            UserInfoModel userInfo = UserInfoOf(memberSeq);
            // Members not in the user map get a placeholder built from the given values, with the
            // seq as name and an empty position as fallbacks.
            if (userInfo == null)
                userInfo = new UserInfoModel() { UserId = memberSeq, Name = name ?? memberSeq, Position = position ?? string.Empty };
            // isConCreate marks them as existing members, so GroupWindow and the add paths treat
            // them as already present.
            return new GroupViewModel() { UserInfo = userInfo, isConCreate = true };
        }

        private static UserInfoModel UserInfoOf(string memberSeq)
        {
            // A null seq skips the lookup; an entry that is not a UserInfoModel gives null.
            return memberSeq == null ? null : UsersInfoMap.Instance().usersInfoMap[memberSeq] as UserInfoModel;
        }
    }
}
