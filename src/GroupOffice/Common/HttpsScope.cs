namespace GroupOffice.Common
{
    /// <summary>
    /// https 를 쓰는 범위 (로그인만 / 전체)
    /// </summary>
    public enum HttpsScope
    {
        /// <summary>
        /// With LOGIN, only login requests follow IsHttps. With ALL, ServerData forces https for
        /// every request.
        /// </summary>
        LOGIN, ALL
    }
}
