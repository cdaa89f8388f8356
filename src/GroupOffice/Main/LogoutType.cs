namespace GroupOffice.Main
{
    /// <summary>
    /// 로그아웃 종류 (MainWindowStatusManager.SetLogoutUI).
    /// USER: 사용자가 로그아웃, SERVER_INIT: 서버 초기화 -> 로그인 화면. LOGOUT: 프로그램이 로그아웃 시킴 -> 다시 로그인.
    /// 로그아웃으로 닫는 창의 EventTag 는 LOGOUT (ChatWindow 가 읽는다)
    /// </summary>
    public enum LogoutType
    {
        USER, LOGOUT, SERVER_INIT
    }
}
