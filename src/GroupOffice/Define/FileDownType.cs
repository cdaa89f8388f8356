namespace GroupOffice.Define
{
    /// <summary>
    /// 받은 파일 (DOWNFILE) / 내가 올린 파일 (UPFILE) 다운로드
    /// </summary>
    public enum FileDownType
    {
        DOWNFILE, UPFILE
    }
}
