namespace GroupOffice.Service
{
    /// <summary>
    /// XMPP 접속 결과 (XmppService.OnXmppConnectionResult)
    /// </summary>
    public enum XmppConnectionResult
    {
        None,
        /// <summary>인증 완료, 세션 시작</summary>
        StartSession,
        /// <summary>이미 접속되어 있음</summary>
        ALEADY,
        /// <summary>인증 실패 (서버가 계정/토큰을 거부)</summary>
        AuthError,
        /// <summary>접속 실패 (인증 전에 연결이 끊기거나 연결할 수 없음)</summary>
        ConnectError
    }
}
