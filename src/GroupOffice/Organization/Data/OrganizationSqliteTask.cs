/*
 * Queues organization database operations on the shared SQLite task queue and runs them in the
 * background. Each public request method stores a command code in mCommand and adds its arguments
 * to mParamMap under the F_ keys. It then pushes this instance onto the SqliteTaskMgt singleton
 * and returns before any work is done. Later, worker reads the code and arguments back, calls the
 * matching OrganizationSqliteData method and leaves a SqliteResultTO in mResultObject. mCommand
 * holds one code, so an instance carries one request; a second call would replace the command and
 * add its arguments again under the same keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using GroupOffice.Oranization.Data;
using GroupOffice.Organization;
using GroupOffice.Common;
using GroupOffice.Organization.TransObject;
using GroupOffice.Organization.Model;
using GroupOffice.Properties;
using GroupOffice.Service.TransObject;
using System.Data.SQLite;
using GroupOffice.Util;

namespace GroupOffice.Organization.Data
{
    class OrganizationSqliteTask : GroupOffice.Common.Sqlite.SqliteTask
    {
        /// <summary>
        /// Command codes set by the request methods and matched by the switch in worker. Each value
        /// must stay distinct, or two requests would run the same branch.
        /// </summary>
        private const int SYNC_DEPARTMENT = 1;
        private const int SYNC_USERS = 2;
        private const int SYNC_ORG_RELATION = 3;
        private const int GET_USERINFOMAP = 4;
        private const int SELECT_ORGANIZATION = 5;
        private const int DELETE_DEPARTMENT = 6;
        private const int DELETE_ORG_RELATION = 7;
        private const int INSERT_FAVORITE = 8;
        private const int SELECT_FAVORITE = 9;
        private const int SEARCH_ORGANIZATION = 10;
        private const int GET_GROUPVIEWMODEL = 11;
        private const int SEARCH_GROUPVIEWMODEL = 12;
        private const int DELETE_ALL_TABLE = 13;
        private const int SYNC_DOMAINCODES = 14;
        private const int MAKE_SITE_ROOT_ORG = 15;
        private const int GET_MEMBERFROMCOMPANY = 16;
        private const int DELETE_ORG_COMPANY_DATA = 17;
        private const int ADD_FAVORITE = 18;
        private const int DELETE_FAVORITE = 19;
        private const int GET_DOMAIN_CODES = 20;
        private const int SELECT_ORGANIZATIONBYCOMPANY = 21;
        private const int SEARCH_ORGANIZATIONBYCOMPANY = 22;
        private const int GET_COMPANY_PARENT_ID = 23;
        private const int GET_ORG_DEFAULT_DEPT_ID = 27;

        /// <summary>
        /// Keys into mParamMap. The request method that writes an argument and the worker branch
        /// that reads it must use the same constant.
        /// </summary>
        private const String F_DEPTDATA_LIST = "DEPTDATA_LIST";
        private const String F_USERDATA_LIST = "USERDATA_LIST";
        private const String F_RELATIONDATA_LIST = "RELATIONDATA_LIST";
        private const String F_FAVORITE_USERDATA_LIST = "FAVORITE_USERDATA_LIST";
        private const String F_DOMAINCODE = "DOMAINCODE";
        private const String F_DOMAINCODE_TYPE = "DOMAINCODE_TYPE";
        private const String F_SEARCH_TEXT = "SEARCH_TEXT";
        private const String F_COMPANYID = "COMPANYID";
        private const String F_COMPANYIDS = "COMPANYIDS";
        private const String F_COMPANYNAME = "COMPANYNAME";
        private const String F_DELETE_COMPANYID = "DELETE_COMPANYID";
        private const String F_USERID = "USERID";
        private const String F_REVISIONS = "REVISIONS";
        private const String F_FIRSTDEPTID = "FIRSTDEPTID";
        private const String F_ISINIT = "ISINIT";

        /// <summary>
        /// isInit is stored as a boxed bool, and worker turns it back with Convert.ToBoolean.
        /// </summary>
        public void SyncDepartment(List<DepartmentData> data, Boolean isInit)
        {
            this.mCommand = OrganizationSqliteTask.SYNC_DEPARTMENT;
            this.mParamMap.Add(F_DEPTDATA_LIST, data);
            this.mParamMap.Add(F_ISINIT, isInit);
            // Pushing hands this instance to the queue; the result only appears in mResultObject
            // after worker has run.
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void SyncUsers(List<UsersData> data, Boolean isInit)
        {
            this.mCommand = OrganizationSqliteTask.SYNC_USERS;
            this.mParamMap.Add(F_USERDATA_LIST, data);
            this.mParamMap.Add(F_ISINIT, isInit);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// Needs no arguments; worker builds the user info map straight from the database.
        /// </summary>
        public void GetUserInfoMap()
        {
            this.mCommand = OrganizationSqliteTask.GET_USERINFOMAP;
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void SyncRelation(List<RelationData> data)
        {
            this.mCommand = OrganizationSqliteTask.SYNC_ORG_RELATION;
            this.mParamMap.Add(F_RELATIONDATA_LIST, data);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void SyncDomainCodes(List<DomainCodeData> data)
        {
            this.mCommand = OrganizationSqliteTask.SYNC_DOMAINCODES;
            this.mParamMap.Add(F_DOMAINCODE, data);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// firstDeptId is stored under F_FIRSTDEPTID, which SelectOrganizationByCompany also uses
        /// alongside F_COMPANYID.
        /// </summary>
        public void SelectOrganization(string firstDeptId)
        {
            this.mCommand = OrganizationSqliteTask.SELECT_ORGANIZATION;
            this.mParamMap.Add(F_FIRSTDEPTID, firstDeptId);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void SelectOrganizationByCompany(string firstDeptId, string companyId)
        {
            this.mCommand = OrganizationSqliteTask.SELECT_ORGANIZATIONBYCOMPANY;
            this.mParamMap.Add(F_FIRSTDEPTID, firstDeptId);
            this.mParamMap.Add(F_COMPANYID, companyId);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// The worker branch for this command replaces all stored favorites with this list rather
        /// than appending to them.
        /// </summary>
        public void InsertFavorite(List<FavoriteUserData> data)
        {
            this.mCommand = OrganizationSqliteTask.INSERT_FAVORITE;
            this.mParamMap.Add(F_FAVORITE_USERDATA_LIST, data);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void SelectFavorite()
        {
            this.mCommand = OrganizationSqliteTask.SELECT_FAVORITE;
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// Whether the search includes group data is decided in worker from global settings, when
        /// the task runs, not when it is queued.
        /// </summary>
        public void SearchOrganization(string searchText)
        {
            this.mCommand = OrganizationSqliteTask.SEARCH_ORGANIZATION;
            this.mParamMap.Add(F_SEARCH_TEXT, searchText);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void SearchOrganizationByCompany(string searchText, string companyId)
        {
            this.mCommand = OrganizationSqliteTask.SEARCH_ORGANIZATIONBYCOMPANY;
            this.mParamMap.Add(F_SEARCH_TEXT, searchText);
            this.mParamMap.Add(F_COMPANYID, companyId);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void GetGroupViewModel()
        {
            this.mCommand = OrganizationSqliteTask.GET_GROUPVIEWMODEL;
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void SearchGroupViewModel(string searchText)
        {
            this.mCommand = OrganizationSqliteTask.SEARCH_GROUPVIEWMODEL;
            this.mParamMap.Add(F_SEARCH_TEXT, searchText);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void DeleteAllTable()
        {
            this.mCommand = OrganizationSqliteTask.DELETE_ALL_TABLE;
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// This queues DELETE_ORG_RELATION with the list of company ids whose relation data should
        /// be cleared.
        /// </summary>
        public void ClearRealationTable(System.Collections.Generic.List<string> companyIds)
        {
            this.mCommand = OrganizationSqliteTask.DELETE_ORG_RELATION;
            this.mParamMap.Add(F_COMPANYIDS, companyIds);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// Both the company id and the name are passed through to MakeSiteRootOrg in the data
        /// layer.
        /// </summary>
        public void MakeSiteRootOrg(String companyId, String companyName)
        {
            this.mCommand = OrganizationSqliteTask.MAKE_SITE_ROOT_ORG;
            this.mParamMap.Add(F_COMPANYID, companyId);
            this.mParamMap.Add(F_COMPANYNAME, companyName);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void GetMemberFromCompany(String userId)
        {
            this.mCommand = OrganizationSqliteTask.GET_MEMBERFROMCOMPANY;
            this.mParamMap.Add(F_USERID, userId);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// The CompanyConfigInfo list is stored under F_REVISIONS, and worker reads it back with
        /// that type.
        /// </summary>
        public void DeleteExistOrgCompanyData(List<GroupOffice.Common.CompanyConfigInfo> removeRevisions)
        {
            this.mCommand = OrganizationSqliteTask.DELETE_ORG_COMPANY_DATA;
            this.mParamMap.Add(F_REVISIONS, removeRevisions);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void AddFavorite(String userId)
        {
            this.mCommand = OrganizationSqliteTask.ADD_FAVORITE;
            this.mParamMap.Add(F_USERID, userId);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// This removes a single user's favorite, unlike the no-argument DeleteFavorite that
        /// INSERT_FAVORITE uses to clear all of them.
        /// </summary>
        public void DeleteFavorite(String userId)
        {
            this.mCommand = OrganizationSqliteTask.DELETE_FAVORITE;
            this.mParamMap.Add(F_USERID, userId);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        /// <summary>
        /// The company id is added before the code type here, but worker passes the type first to
        /// GetDomainCodes.
        /// </summary>
        public void GetDomainCodes(String codeType, String companyId)
        {
            this.mCommand = OrganizationSqliteTask.GET_DOMAIN_CODES;
            this.mParamMap.Add(F_COMPANYID, companyId);
            this.mParamMap.Add(F_DOMAINCODE_TYPE, codeType);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void getCompanyParentId(String companyId)
        {
            this.mCommand = OrganizationSqliteTask.GET_COMPANY_PARENT_ID;
            this.mParamMap.Add(F_COMPANYID, companyId);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        public void GetOrgDefaultDeptId(String userId, String companyId)
        {
            this.mCommand = OrganizationSqliteTask.GET_ORG_DEFAULT_DEPT_ID;
            this.mParamMap.Add(F_USERID, userId);
            this.mParamMap.Add(F_COMPANYID, companyId);
            GroupOffice.Common.Sqlite.SqliteTaskMgt.getInstance().push(this);
        }

        #region override methods
        /// <summary>
        /// A fresh OrganizationSqliteData is made on each run. The result starts as SUCCESS and
        /// changes only if a SQLiteException or NullReferenceException is caught; any other
        /// exception leaves worker without setting mResultObject. A command code with no case
        /// leaves res.obj unset and the code at SUCCESS.
        /// </summary>
        public override void worker(object sender, DoWorkEventArgs e)
        {
            OrganizationSqliteData localData = new OrganizationSqliteData();
            GroupOffice.Common.Sqlite.SqliteResultTO res = new GroupOffice.Common.Sqlite.SqliteResultTO();
            res.code = GroupOffice.Common.GOExCode.SUCCESS;
            try
            {
                switch (this.mCommand)
                {
                    case SYNC_DEPARTMENT:
                        // The "as" casts give null when a stored argument has another type, so the
                        // data method then gets null rather than throwing here.
                        res.obj = localData.SyncDepartment(this.mParamMap[F_DEPTDATA_LIST] as List<DepartmentData>, System.Convert.ToBoolean(this.mParamMap[F_ISINIT]));
                        break;

                    case SYNC_USERS:
                        res.obj = localData.SyncUsers(this.mParamMap[F_USERDATA_LIST] as List<UsersData>, System.Convert.ToBoolean(this.mParamMap[F_ISINIT]));
                        break;

                    case SYNC_ORG_RELATION:
                        res.obj = localData.SyncRelation(this.mParamMap[F_RELATIONDATA_LIST] as List<RelationData>);
                        break;

                    case GET_USERINFOMAP:
                        res.obj = localData.GetUserInfoMap();
                        break;

                    case SELECT_ORGANIZATION:
                        res.obj = localData.SelectOrganization(this.mParamMap[F_FIRSTDEPTID] as String);
                        break;

                    case SELECT_ORGANIZATIONBYCOMPANY:
                        res.obj = localData.SelectOrganizationByCompany(this.mParamMap[F_FIRSTDEPTID] as String, this.mParamMap[F_COMPANYID] as String);
                        break;

                    // Favorites are cleared before inserting, so the stored set becomes exactly
                    // the given list. res.obj is left unset for this command.
                    case INSERT_FAVORITE:
                        localData.DeleteFavorite();
                        localData.InsertFavoriteUsers(this.mParamMap[F_FAVORITE_USERDATA_LIST] as List<FavoriteUserData>);
                        break;

                    case SELECT_FAVORITE:
                        res.obj = localData.SelectFavorite();
                        break;

                    case SEARCH_ORGANIZATION:
                        // Global company settings choose between the full search and the variant
                        // that excludes group data.
                        if (ApplicationCommonData.data.GroupCompany.isUesOrgByCompanies())
                        {
                            res.obj = localData.SearchOrganization(this.mParamMap[F_SEARCH_TEXT] as String);
                        }
                        else
                        {
                            res.obj = localData.SearchOrganizationExcludeGroup(this.mParamMap[F_SEARCH_TEXT] as String);
                        }

                        break;

                    case SEARCH_ORGANIZATIONBYCOMPANY:
                        // The same settings switch is applied here as for SEARCH_ORGANIZATION, but
                        // both variants also filter by company id.
                        if (ApplicationCommonData.data.GroupCompany.isUesOrgByCompanies())
                        {
                            res.obj = localData.SearchOrganizationByCompany(this.mParamMap[F_SEARCH_TEXT] as String, this.mParamMap[F_COMPANYID] as String);
                        }
                        else
                        {
                            res.obj = localData.SearchOrganizationExcludeGroupByCompany(this.mParamMap[F_SEARCH_TEXT] as String, this.mParamMap[F_COMPANYID] as String);
                        }

                        break;

                    case GET_GROUPVIEWMODEL:
                        res.obj = localData.GetGroupViewModel();
                        break;

                    case SEARCH_GROUPVIEWMODEL:
                        res.obj = localData.SearchGroupViewModel(this.mParamMap[F_SEARCH_TEXT] as String);
                        break;

                    case DELETE_ALL_TABLE:
                        res.obj = localData.DeleteAllTables();
                        break;

                    // The request method for this code is ClearRealationTable, and its list is
                    // read back here as List<string>.
                    case DELETE_ORG_RELATION:
                        res.obj = localData.ClearRelationTables(this.mParamMap[F_COMPANYIDS] as List<string>);
                        break;

                    case SYNC_DOMAINCODES:
                        res.obj = localData.SyncDomainCodes(this.mParamMap[F_DOMAINCODE] as List<DomainCodeData>);
                        break;

                    case MAKE_SITE_ROOT_ORG:
                        res.obj = localData.MakeSiteRootOrg(this.mParamMap[F_COMPANYID] as String, this.mParamMap[F_COMPANYNAME] as String);
                        break;

                    case GET_MEMBERFROMCOMPANY:
                        res.obj = localData.GetMemberFromCompany(this.mParamMap[F_USERID] as String);
                        break;

                    case DELETE_ORG_COMPANY_DATA:
                        res.obj = localData.DeleteExistOrgCompanyData(this.mParamMap[F_REVISIONS] as List<CompanyConfigInfo>);
                        break;

                    case ADD_FAVORITE:
                        res.obj = localData.AddFavorite(this.mParamMap[F_USERID] as String);
                        break;
                    // The user-id overload removes one favorite, unlike the no-argument call made
                    // in INSERT_FAVORITE.
                    case DELETE_FAVORITE:
                        res.obj = localData.DeleteFavorite(this.mParamMap[F_USERID] as String);
                        break;

                    case GET_DOMAIN_CODES:
                        res.obj = localData.GetDomainCodes(this.mParamMap[F_DOMAINCODE_TYPE] as String, this.mParamMap[F_COMPANYID] as String);
                        break;

                    // The request method for this code is the lower-case getCompanyParentId.
                    case GET_COMPANY_PARENT_ID:
                        res.obj = localData.GetCompanyParentID(this.mParamMap[F_COMPANYID] as String);
                        break;

                    case GET_ORG_DEFAULT_DEPT_ID:
                        res.obj = localData.GetOrgDefaultDeptId(this.mParamMap[F_USERID] as string, this.mParamMap[F_COMPANYID] as String);
                        break;

                }
            }
            catch (SQLiteException se)
            {
                // A SQL failure becomes ERR_C_SQL with the resource message, and the log line
                // carries the command code to show which request failed.
                res.code = GroupOffice.Common.GOExCode.ERR_C_SQL;
                res.message = GroupOffice.Properties.Resources.MSG_ERR_SQL;
                Logger.writeError("OrganizationSqliteTask/worker SQLiteException msg - " + se.Message + ", Source=" + se.Source + ", Command=" + this.mCommand);
            }
            catch (NullReferenceException ne)
            {
                // A null reference, such as an argument that a cast turned into null, is reported
                // with the same SQL code and message as a database error.
                res.code = GroupOffice.Common.GOExCode.ERR_C_SQL;
                res.message = GroupOffice.Properties.Resources.MSG_ERR_SQL;
                Logger.writeError("OrganizationSqliteTask/worker Command=" + this.mCommand + ", NullReferenceException msg - " + ne.Message + ", Source=" + ne.Source);
            }

            // The result is stored even after a caught failure, and in that case obj may be unset.
            this.mResultObject = res;
        }
        #endregion

    }
}
