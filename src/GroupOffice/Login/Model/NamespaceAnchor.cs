namespace GroupOffice.Login.Model
{
    /// <summary>
    /// 이 namespace 는 first-commit 파일 SessionSwitchWorker.cs 의 using 으로만 쓰인다 (이 namespace 의 형식은 없다)
    /// </summary>
    internal static class NamespaceAnchor
    {
    }
}
