namespace GroupOffice.Main
{
    /// <summary>
    /// 메인 메뉴/트레이 메뉴 상태 (MainWindowStatusManager.SetMainContextMenuVisible)
    /// </summary>
    public enum ContextMenuType
    {
        TYPE_INIT, TYPE_LOGIN, TYPE_LOGOUT, TYPE_LOCK, TYPE_UNLOCK
    }
}
