namespace GroupOffice.Chat
{
    /// <summary>
    /// 채팅창 타이틀 메뉴 상태 (ChatContextMenuMgt.SetChatContextMenuType).
    /// SINGLE_FIRST: 1:1 처음, SINGLE: 1:1, MULTIOFF: 대화방 (만들기 전, 나간 뒤), MULTION / MULTI_FIRST: 대화방, PUBSUB: 알림
    /// </summary>
    public enum ChatContextMenuType
    {
        TYPE_SINGLE,
        TYPE_SINGLE_FIRST,
        TYPE_MULTIOFF,
        TYPE_MULTION,
        TYPE_MULTI_FIRST,
        TYPE_PUBSUB
    }
}
