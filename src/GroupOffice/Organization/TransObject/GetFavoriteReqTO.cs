using GroupOffice.Common;

namespace GroupOffice.Organization.TransObject
{
    /// <summary>
    /// 즐겨찾기 사용자 목록 요청 (파라미터 없음)
    /// </summary>
    class GetFavoriteReqTO : BaseReqTransObject
    {
    }
}
