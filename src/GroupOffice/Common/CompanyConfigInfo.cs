using System;

namespace GroupOffice.Common
{
    /// <summary>
    /// 회사별 개별 설정값
    /// </summary>
    public class CompanyConfigInfo
    {
        public CompanyConfigInfo()
        {
            this.SortFlag = "0";
            this.ProfileVisibleItems = "";
            this.DeptOrderConfigUse = "0";
            this.DeptOrderConfigByString = "";
            
        }

        /// <summary>
        /// 회사ID
        /// </summary>
        public String CompanyId { get; set; }

        /// <summary>
        /// 부서 정렬 플래그
        /// </summary>
        public String SortFlag { get; set; }
        
        /// <summary>
        /// 프로필창 사용자 항목
        /// </summary>
        public String ProfileVisibleItems { get; set; }

        /// <summary>
        /// 부서 개별정렬 사용여부
        /// </summary>
        public String DeptOrderConfigUse { get; set; }

        /// <summary>
        /// 부서 개별정렬 사용시 정렬키스트링
        /// </summary>
        public String DeptOrderConfigByString { get; set; }

    }
}
