namespace GroupOffice.Define
{
    /// <summary>
    /// 즐겨찾기 여부
    /// </summary>
    public enum FavoriteStatusType
    {
        Off, On
    }
}
