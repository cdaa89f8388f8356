using System.Windows.Data;

namespace GroupOffice.Organization.Model
{
    /// <summary>
    /// 조직도, 즐겨찾기, 검색 결과 목록 (최상위 항목)
    /// </summary>
    public class OrganizationModel
    {
        public OrganizationModel()
        {
            Children = new CompositeCollection();
        }

        public CompositeCollection Children { get; set; }

        /// <summary>
        /// 검색 결과 전체 건수 (목록은 최대 100건)
        /// </summary>
        public string totalCount { get; set; }
    }
}
