/*
 * Downloads the organization chart from the server page by page and writes each page into the
 * local SQLite store through OrganizationSqliteTask. Departments, users and relations are fetched
 * incrementally from a revision value kept in the application config. After the last page of each,
 * the response date is stored as the new revision for the next run. Each Sync method blocks on an
 * AutoResetEvent until the SQLite task reports back and rethrows a reported failure on the calling
 * thread. It then recurses with page + 1 until the server marks the last page. Domain codes are
 * fetched in full every time and keep no revision.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using GroupOffice.Common;
using GroupOffice.Common.Server.Restful;
using GroupOffice.Common.Server;
using GroupOffice.Common.Sqlite;
using GroupOffice.Organization.TransObject;
using GroupOffice.Organization.Data;
using GroupOffice.Util;
using System.Web;

namespace GroupOffice.Organization.Worker
{
    /// <summary>
    /// 조직도 일괄 받는 Worker
    /// </summary>
    class OrganizationWorker
    {
        /// <summary>
        /// Selects which config revision SetRevisionNumber writes.
        /// </summary>
        enum Organization { DEPARTMENTS, USERS, RELATIONS }

        //Defined Size
        private static readonly int GET_DEPARTMENTS_SIZE = 1000;
        /// <summary>
        /// Page sizes go into the size query parameter; users come in larger pages than the other
        /// kinds.
        /// </summary>
        private static readonly int GET_USERS_SIZE = 5000;
        private static readonly int GET_RELATIONS_SIZE = 1000;
        private static readonly int GET_DOMAIN_CODES_SIZE = 1000;

        /// <summary>
        /// 부서 정보 받아 테이블에 sync.
        /// DepartmentTO 응답 받았을 때 last page 이면 다음걸 호출하고, 아니면 page+1 값으로 재귀
        /// </summary>
        /// <param name="page">페이지</param>
        public void SyncDepartments(int page)
        {
            // The stored revision is URL-encoded because it is placed in the rdate query value.
            DepartmentTO departments = GetDepartments(page, GET_DEPARTMENTS_SIZE, HttpUtility.UrlEncode(ApplicationConfigData.GetConfig().GetOrgDeptsRevnum()));
            // A missing or empty page ends the sync before the revision is saved, so the next run
            // asks again from the same revision.
            if (null == departments || departments.data.Count <= 0)
            {
                Logger.writeDebug("OrganizationWorker/SyncDepartments Invalid DepartmentTO");
                return;
            }

            // The revision is changed only after the last page, so isInitData has the same value
            // for every page of one run.
            bool isInitData = String.IsNullOrEmpty(ApplicationConfigData.GetConfig().GetOrgDeptsRevnum());
            if (isInitData)
            {
                // ConvertAll is used only for its side effect of stamping each department's
                // createdAt with the response date on a first load; the returned list is
                // discarded.
                departments.data.ConvertAll(department => department.createdAt = departments.date);
            }


            // The SQLite task reports through delegateTaskComplete; WaitOne below blocks this
            // thread until the handler calls Set, on success or on failure.
            var waitHandle = new AutoResetEvent(false);
            OrganizationSqliteTask sqliteTask = new OrganizationSqliteTask();
            // 실패는 기다리는 이 쓰레드에서 던진다
            Exception syncError = null;

            // The handler keeps the failure in syncError instead of throwing, so the exception is
            // raised here on the waiting thread.
            sqliteTask.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO resultTO = obj as SqliteResultTO;
                if (null != resultTO && GOExCode.SUCCESS.Equals(resultTO.code))
                {
                    waitHandle.Set();
                }
                else
                {
                    syncError = new Exception("OrganizationSqliteTask SyncDepartment failed");
                    waitHandle.Set();
                }
            };

            // The table is cleared only on page 0 of a first load; for example, a first load of
            // 2500 departments runs pages 0, 1 and 2, and only page 0 clears, while incremental
            // runs never clear.
            bool clearDepartments = isInitData && (page == 0);
            sqliteTask.SyncDepartment(departments.data, clearDepartments);
            waitHandle.WaitOne();
            if (null != syncError)
            {
                throw syncError;
            }

            // Only the final page saves the response date as the departments revision, so a run
            // that stops early with an exception or an empty page keeps the old revision.
            bool lastPage = System.Convert.ToBoolean(departments.page.lastPage);
            if (lastPage)
            {
                SetRevisionNumber(departments.date, Organization.DEPARTMENTS);
            }
            else
            {
                // Each page adds one nested call; 5000 departments at 1000 per page means calls
                // for pages 0 through 4.
                SyncDepartments(++page);
            }
        } // End of function SyncDepartments

        /// <summary>
        /// 서버에서 부서 정보를 조회한다.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="rdate"></param>
        /// <returns></returns>
        public DepartmentTO GetDepartments(int page, int size, string rdate)
        {
            DepartmentTO departmentTO = null;
            RestfulService restful = new RestfulService();
            // Page and size are plain numbers and rdate arrives already encoded, so the query
            // string is built by simple concatenation.
            departmentTO = restful.GET<DepartmentTO>(UrlManager.GetServerContext() + UrlManager.URL_DEPARTMENT + "?page=" + page + "&size=" + size + "&rdate=" + rdate);
            return departmentTO;
        }

        /// <summary>
        /// 사용자 정보를 받아 테이블에 sync
        /// UsersTO 응답 받았을 때 last page 이면 다음걸 호출하고, 아니면 page+1 값으로 재귀
        /// </summary>
        /// <param name="page"></param>
        public void SyncUsers(int page)
        {
            // Same flow as SyncDepartments, with 5000-user pages and the users revision.
            UsersTO users = GetUsers(page, GET_USERS_SIZE, HttpUtility.UrlEncode(ApplicationConfigData.GetConfig().GetOrgUsersRevnum()));
            if (null == users || users.data.Count == 0)
            {
                Logger.writeDebug("OrganizationWorker/SyncUsers Invalid UsersTO");
                return;
            }

            bool isInitData = String.IsNullOrEmpty(ApplicationConfigData.GetConfig().GetOrgUsersRevnum());

            if (isInitData)
            {
                users.data.ConvertAll(user => user.createdAt = users.date);
            }

            var waitHandle = new AutoResetEvent(false);
            OrganizationSqliteTask sqliteTask = new OrganizationSqliteTask();
            Exception syncError = null;

            // As with departments, only page 0 of a first load clears the users table.
            bool clearUsers = isInitData && (page == 0);
            sqliteTask.SyncUsers(users.data, clearUsers);
            sqliteTask.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO resultTO = obj as SqliteResultTO;
                if (null != resultTO && GOExCode.SUCCESS.Equals(resultTO.code))
                {
                    waitHandle.Set();
                }
                else
                {
                    syncError = new Exception("OrganizationSqliteTask SyncUsers failed");
                    waitHandle.Set();
                }
            };
            // Blocks until the completion handler signals, and then rethrows any failure it
            // recorded.
            waitHandle.WaitOne();
            if (null != syncError)
            {
                throw syncError;
            }

            // The users revision advances only after the last page has been written.
            bool lastPage = System.Convert.ToBoolean(users.page.lastPage);
            if (lastPage)
            {
                SetRevisionNumber(users.date, Organization.USERS);
            }
            else
            {
                SyncUsers(++page);
            }
        } // End of function SyncUsers

        /// <summary>
        /// 서버에서 사용자 정보를 조회한다.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="rdate"></param>
        /// <returns></returns>
        public UsersTO GetUsers(int page, int size, string rdate)
        {
            UsersTO usersTO = null;
            RestfulService restful = new RestfulService();
            usersTO = restful.GET<UsersTO>(UrlManager.GetServerContext() + UrlManager.URL_USERS + "?page=" + page + "&size=" + size + "&rdate=" + rdate);
            return usersTO;
        }

        /// <summary>
        /// RelationTargetTO 응답 받으면 RelationTO 조회해서 DB Sync
        /// 관계를 부분적으로 시작해서 관리할 사용자의 관계 DB만 업데이트 한다.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="relationTargetTO"></param>
        public void SyncRelations(int page, RelationTargetTO relationTargetTO)
        {
            // One wait handle and error slot serve both the optional clear step and the sync step;
            // AutoResetEvent resets after each WaitOne, so it can be waited on twice.
            var waitHandle = new AutoResetEvent(false);
            var sqliteTask = new OrganizationSqliteTask();
            Exception syncError = null;

            // Relation Data 초기 array clear (따로 task: 이 delegate 는 SyncRelation 의 완료에 불리지 않는다)
            if (page == 0)
            {
                // The clear step receives the same company id list that is sent as companies=
                // below, and it runs only on page 0, so later pages add to what earlier pages
                // wrote.
                var clearTask = new OrganizationSqliteTask();
                clearTask.ClearRealationTable(relationTargetTO.data);
                clearTask.delegateTaskComplete += delegate (object obj)
                {
                    SqliteResultTO resultTO = obj as SqliteResultTO;
                    if (null != resultTO && GOExCode.SUCCESS.Equals(resultTO.code))
                    {
                        waitHandle.Set();
                    }
                    else
                    {
                        syncError = new Exception("OrganizationSqliteTask ClearRealationTable failed");
                        waitHandle.Set();
                    }
                };
                waitHandle.WaitOne();
                if (null != syncError)
                {
                    throw syncError;
                }
            }

            // When the company list is empty, GetRelations returns null and this method returns
            // here, after the page 0 clear has already run.
            RelationTO relationTO = GetRelations(page, GET_RELATIONS_SIZE, relationTargetTO.data);
            if (null == relationTO || relationTO.data.Count == 0)
            {
                Logger.writeDebug("OrganizationWorker/SyncRelations Invalid RelationTO");
                return;
            }

            // 최상위 부서(루트 노드) 응답에서 companyId와 sortFlag를 받아와 업데이트한다.
            string initDate = relationTO.date;
            // Every page stamps its depts and deptMembers with this response's date, whether or
            // not it is a first load, unlike departments and users.
            relationTO.data.ForEach(relation =>
            {
                // A root entry with a true sortFlag records "1" as its company's sort flag; other
                // entries leave any stored flag as it is.
                if (System.Convert.ToBoolean(relation.root) && System.Convert.ToBoolean(relation.sortFlag)) // 서비스 응답은 string
                {
                    ApplicationConfigData.GetConfig().SetCompanySortFlag(relation.companyId, "1");
                }

                relation.depts.ConvertAll(
                    dept => dept.createdAt = initDate);
                relation.deptMembers.ConvertAll(
                    deptMember => deptMember.createdAt = initDate);
            });

            sqliteTask.SyncRelation(relationTO.data);
            sqliteTask.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO resultTO = obj as SqliteResultTO;
                if (null != resultTO && GOExCode.SUCCESS.Equals(resultTO.code))
                {
                    waitHandle.Set();
                }
                else
                {
                    syncError = new Exception("OrganizationSqliteTask SyncRelation failed");
                    waitHandle.Set();
                }
            };
            waitHandle.WaitOne();
            if (null != syncError)
            {
                throw syncError;
            }

            // The relations revision advances only after the last page.
            bool lastPage = System.Convert.ToBoolean(relationTO.page.lastPage);
            if (lastPage)
            {
                SetRevisionNumber(relationTO.date, Organization.RELATIONS);
            }
            else
            {
                // The same relationTargetTO is passed on so every page queries the same companies,
                // and page > 0 skips the clear step.
                SyncRelations(++page, relationTargetTO);
            }
        } // End of function SyncRelations

        /// <summary>
        /// 서버에서 관계가 변경된 회사 정보를 조회한다.
        /// 관계를 부분적으로 업데이트 하기 위해 관련 컴파니리스트를 받아온다.
        /// </summary>
        /// <param name="rdate">리비젼 넘버</param>
        /// <returns></returns>
        public RelationTargetTO GetRelationChangedCompanies(string rdate)
        {
            RelationTargetTO relationTargetTO = null;
            RestfulService restful = new RestfulService();
            // rdate is placed in the query string as passed, with no encoding here.
            relationTargetTO = restful.GET<RelationTargetTO>(
                UrlManager.GetServerContext() + UrlManager.URL_RELATION_CHANGED_COMPANIES + "?rdate=" + rdate);
            return relationTargetTO;
        }

        /// <summary>
        /// 서버에서 관계 정보를 조회한다.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <param name="companyIds"></param>
        /// <returns></returns>

        public RelationTO GetRelations(int page, int size, List<string> companyIds)
        {
            RelationTO relationTO = null;
            // An empty company list returns null without a request, which SyncRelations treats as
            // nothing to sync.
            if (companyIds.Count <= 0)
            {
                return relationTO;
            }

            RestfulService restful = new RestfulService();
            relationTO = restful.GET<RelationTO>(
                UrlManager.GetServerContext() + UrlManager.URL_RELATION +
                "?page=" + page + "&size=" + size + "&companies=" + String.Join(",", companyIds));
            return relationTO;
        }

        /// <summary>
        /// 코드 해쉬 정보를 받아 테이블에 sync
        /// DomainCodesTO 응답 받았을 때 last page 가 아니면 page+1 값으로 재귀
        /// </summary>
        /// <param name="page"></param>
        public void SyncDomainCodes(int page)
        {
            DomainCodesTO domainCodesTO = GetDomainCodes(page, GET_DOMAIN_CODES_SIZE);
            // Only a null response stops here; unlike the other syncs, an empty data list is still
            // handed to SQLite.
            if (domainCodesTO == null)
            {
                return;
            }

            var waitHandle = new AutoResetEvent(false);
            OrganizationSqliteTask sqliteTask = new OrganizationSqliteTask();
            Exception syncError = null;
            sqliteTask.SyncDomainCodes(domainCodesTO.data);
            sqliteTask.delegateTaskComplete += delegate (object obj)
            {
                SqliteResultTO resultTO = obj as SqliteResultTO;
                if (null != resultTO && GOExCode.SUCCESS.Equals(resultTO.code))
                {
                    waitHandle.Set();
                }
                else
                {
                    syncError = new Exception("OrganizationSqliteTask SyncDomainCodes failed");
                    waitHandle.Set();
                }
            };
            waitHandle.WaitOne();
            if (null != syncError)
            {
                throw syncError;
            }

            bool lastPage = System.Convert.ToBoolean(domainCodesTO.page.lastPage);
            // No revision is stored for domain codes, so each run reloads every page starting from
            // the page its caller passes.
            if (!lastPage)
            {
                SyncDomainCodes(++page);
            }
        }

        /// <summary>
        /// 서버에서 도메인 코드 정보를 조회한다.
        /// </summary>
        /// <param name="page"></param>
        /// <param name="size"></param>
        /// <returns></returns>
        public DomainCodesTO GetDomainCodes(int page, int size)
        {
            DomainCodesTO domainCodesTO = null;
            RestfulService restful = new RestfulService();
            // No rdate is sent, so each request asks for a plain page of codes.
            domainCodesTO = restful.GET<DomainCodesTO>(UrlManager.GetServerContext() + UrlManager.URL_DOMAIN_CODES + "?page=" + page + "&size=" + size);
            return domainCodesTO;
        }

        /// <summary>
        /// Each of the three enum values maps to exactly one config setter, which stores date as
        /// that kind's revision.
        /// </summary>
        private void SetRevisionNumber(string date, Organization type)
        {
            if (Organization.DEPARTMENTS == type)
            {
                ApplicationConfigData.GetConfig().SetOrgDeptsRevnum(date);
            }
            else if (Organization.USERS == type)
            {
                ApplicationConfigData.GetConfig().SetOrgUsersRevnum(date);
            }
            else if (Organization.RELATIONS == type)
            {
                ApplicationConfigData.GetConfig().SetOrgRelationRevnum(date);
            }
        }
    }
}
