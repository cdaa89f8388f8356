/*
 * Keeps the session's companies in a synchronized Hashtable keyed by company ID. GetCompanyInfo
 * adds a company on its first lookup. Every search or count except GetAllCompaniesCount goes
 * through GetCompanies, which copies the values under the table's lock and sorts the copy by
 * sortOrder.
 */
using System.Collections;
using System.Collections.Generic;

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
            // The lock makes look-up-then-add a single step, so two threads cannot each add their
            // own CompanyInfo for the same ID; the method never returns null.
            lock (mCompanies.SyncRoot)
            {
                CompanyInfo info = mCompanies[companyId] as CompanyInfo;
                if (info == null)
                {
                    // A new entry has only CompanyId set, so sortOrder is 0 and the other fields
                    // keep their defaults until a caller fills them.
                    info = new CompanyInfo() { CompanyId = companyId };
                    mCompanies[companyId] = info;
                }
                return info;
            }
        }

        public CompanyInfo GetHostInCompanyInfo(string host)
        {
            foreach (CompanyInfo info in GetCompanies())
            {
                // The comparison is exact and case-sensitive; if several companies match, the one
                // earliest by sortOrder wins.
                if (info.SiteUrl != null && info.SiteUrl.Equals(host))
                {
                    return info;
                }
            }
            return null;
        }

        public CompanyInfo GetUserInCompanyInfo(string userId)
        {
            foreach (CompanyInfo info in GetCompanies())
            {
                if (info.UserId != null && info.UserId.Equals(userId))
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// 내 계정 (회사별 사용자 ID) 인지
        /// </summary>
        public bool ExistGroupInUser(string userId)
        {
            return GetUserInCompanyInfo(userId) != null;
        }

        /// <summary>
        /// Counts every entry, including entries created only by GetCompanyInfo lookups.
        /// </summary>
        public int GetAllCompaniesCount()
        {
            return mCompanies.Count;
        }

        /// <summary>
        /// 조직도를 사용하는 회사 수
        /// </summary>
        public int GetValidCompaniesCount()
        {
            // Example: three companies with UserUseOrg set to true, false and true give 2.
            int count = 0;
            foreach (CompanyInfo info in GetCompanies())
            {
                if (info.UserUseOrg)
                {
                    count++;
                }
            }
            return count;
        }

        public bool isUesOrgByCompanies()
        {
            return GetValidCompaniesCount() > 0;
        }

        public Hashtable GetCompaniesHashtable()
        {
            // Returns the live table, not a copy; callers that enumerate it should lock its
            // SyncRoot, as GetCompanies does.
            return mCompanies;
        }

        public void clearCompanies()
        {
            mCompanies.Clear();
        }

        /// <summary>
        /// 회사들, 세션의 순서 (sortOrder) 대로
        /// </summary>
        public List<CompanyInfo> GetCompanies()
        {
            List<CompanyInfo> companies = new List<CompanyInfo>();
            lock (mCompanies.SyncRoot)
            {
                foreach (CompanyInfo info in mCompanies.Values)
                {
                    companies.Add(info);
                }
            }
            // Sorting the copy after the lock is released keeps the lock short. List.Sort is
            // unstable, so companies with equal sortOrder come back in no fixed order.
            companies.Sort((a, b) => a.sortOrder.CompareTo(b.sortOrder));
            return companies;
        }
    }
}
