namespace GroupOffice.Main.Model
{
    /// <summary>
    /// 링크 메뉴를 여는 곳: 기본 브라우저 (NEW), 프로그램 (EXE), 메신저 안 (SELF)
    /// </summary>
    public enum LinkLocationType
    {
        NEW, EXE, SELF
    }
}
