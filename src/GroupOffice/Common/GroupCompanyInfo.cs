using System.Collections;
using System.Linq;

namespace GroupOffice.Common
{
    /// <summary>
    /// 세션의 회사 목록 (회사 ID -> CompanyInfo)
    /// </summary>
    public class GroupCompanyInfo
    {
        private readonly Hashtable mCompanies = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// 회사 정보, 없으면 새로 추가
        /// </summary>
        public CompanyInfo GetCompanyInfo(string companyId)
        {
            lock (mCompanies.SyncRoot)
            {
                CompanyInfo info = mCompanies[companyId] as CompanyInfo;
                if (info == null)
                {
                    info = new CompanyInfo() { CompanyId = companyId };
                    mCompanies[companyId] = info;
                }
                return info;
            }
        }

        public CompanyInfo GetHostInCompanyInfo(string host)
        {
            return Companies().FirstOrDefault(c => c.SiteUrl != null && c.SiteUrl.Equals(host));
        }

        public CompanyInfo GetUserInCompanyInfo(string userId)
        {
            return Companies().FirstOrDefault(c => c.UserId != null && c.UserId.Equals(userId));
        }

        /// <summary>
        /// 내 계정 (회사별 사용자 ID) 인지
        /// </summary>
        public bool ExistGroupInUser(string userId)
        {
            return GetUserInCompanyInfo(userId) != null;
        }

        public int GetAllCompaniesCount()
        {
            return mCompanies.Count;
        }

        /// <summary>
        /// 조직도를 사용하는 회사 수
        /// </summary>
        public int GetValidCompaniesCount()
        {
            return Companies().Count(c => c.UserUseOrg);
        }

        public bool isUesOrgByCompanies()
        {
            return GetValidCompaniesCount() > 0;
        }

        public Hashtable GetCompaniesHashtable()
        {
            return mCompanies;
        }

        public void clearCompanies()
        {
            mCompanies.Clear();
        }

        private CompanyInfo[] Companies()
        {
            lock (mCompanies.SyncRoot)
            {
                return mCompanies.Values.Cast<CompanyInfo>().OrderBy(c => c.sortOrder).ToArray();
            }
        }
    }
}
