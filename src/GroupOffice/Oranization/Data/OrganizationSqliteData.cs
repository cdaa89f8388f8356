/*
 * Keeps a local SQLite copy of the organization chart in step with server lists and turns it back
 * into view models for the tree, search and favorite screens. The chart covers departments,
 * members, relation rows linking a parent to a child department or member, domain codes and
 * favorites. The Sync methods each run in one transaction and share positional parameter objects
 * across their insert, update, delete and existence-check commands. GetUserInfoMap rebuilds the
 * UsersInfoMap singleton, and most read methods resolve member ids through that map, so it must be
 * filled before trees, favorites or searches are built. Trees start at the smallest parent_id in
 * the relation table and grow through recursive SelectSubOrganization calls; MakeSiteRootOrg can
 * add company nodes under parent -1.
 */
using System;
using System.Linq;
using System.Windows.Data;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using GroupOffice.Common.Sqlite;
using GroupOffice.Common.Server;
using GroupOffice.Organization.Model;
using GroupOffice.Organization.TransObject;

using GroupOffice.Common;
using GroupOffice.Define;
using GroupOffice.Member.Model;
using GroupOffice.Util;

namespace GroupOffice.Oranization.Data {
    /// <summary>
    /// Data access for the organization tables; every method works on mConnection and the TABLE_
    /// name constants, which this class uses but does not declare.
    /// </summary>
    class OrganizationSqliteData : SqliteData {
        /// <summary>
        /// Calls SetConnection so that mConnection is ready before any other method here creates a
        /// command on it.
        /// </summary>
        public OrganizationSqliteData() {
            SetConnection();
        }

        /// <summary>
        /// Applies a server department list to TABLE_DEPARTMENT. An item is inserted or updated
        /// when its createdAt or updatedAt is longer than five characters; otherwise it is deleted
        /// when deletedAt is longer than five characters. An item with none of these is ignored.
        /// Returns the affected-row count of the last statement run, or 0 for an empty list or when
        /// every item is skipped. With isInit the table is emptied first, inside the same
        /// transaction.
        /// </summary>
        public int SyncDepartment(List<DepartmentData> data, bool isInit) {
            Logger.writeDebug("OrganizationSqliteData/SyncDepartment data.count=" + data.Count + " isInit=" + isInit);

            int result = 0;

            // All writes share this transaction. If any command throws, the using block disposes
            // it without Commit, so the rollback also undoes the isInit wipe and every earlier
            // item.
            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {

                SQLiteCommand cmdInsert = mConnection.CreateCommand();
                SQLiteCommand cmdUpdate = mConnection.CreateCommand();
                SQLiteCommand cmdDelete = mConnection.CreateCommand();
                SQLiteCommand cmdExistCheck = mConnection.CreateCommand();
                SQLiteCommand cmdDeleteAll = mConnection.CreateCommand();

                string sql;

                // The six ? marks bind by position, so they take the six parameters in the order
                // they are added to cmdInsert below.
                sql = "INSERT INTO " + TABLE_DEPARTMENT + "(id, name, searchName, sortOrder, email, companyid ) " +
                      "VALUES(?, ?, ?, ?, ?, ?)";
                cmdInsert.CommandText = sql;

                sql = "UPDATE " + TABLE_DEPARTMENT + " SET name=?, searchName=?, sortOrder=?, email=? WHERE id=?";
                cmdUpdate.CommandText = sql;

                sql = "DELETE FROM " + TABLE_DEPARTMENT + " WHERE id=?";
                cmdDelete.CommandText = sql;

                // The existence check only asks whether a row with this id is present; its result
                // is read through reader.HasRows, not through a value.
                sql = "SELECT id FROM " + TABLE_DEPARTMENT + " WHERE id=?";
                cmdExistCheck.CommandText = sql;

                sql = "DELETE FROM " + TABLE_DEPARTMENT;
                cmdDeleteAll.CommandText = sql;


                // The parameter objects are created once and then added to several commands.
                // Setting a Value once feeds whichever command runs next, which is why each branch
                // below reassigns every value it needs.
                SQLiteParameter pId = cmdInsert.CreateParameter();
                SQLiteParameter pName = cmdInsert.CreateParameter();
                SQLiteParameter pSearchName = cmdInsert.CreateParameter();
                SQLiteParameter pSortOrder = cmdInsert.CreateParameter();
                SQLiteParameter pEmail = cmdInsert.CreateParameter();
                SQLiteParameter pCompanyId = cmdInsert.CreateParameter();


                cmdInsert.Parameters.Add(pId);
                cmdInsert.Parameters.Add(pName);
                cmdInsert.Parameters.Add(pSearchName);
                cmdInsert.Parameters.Add(pSortOrder);
                cmdInsert.Parameters.Add(pEmail);
                cmdInsert.Parameters.Add(pCompanyId);

                // The UPDATE lists its SET columns first and its WHERE id last, so pId is added
                // last here even though it is first in the insert. Adding these in another order
                // would write values into the wrong columns.
                cmdUpdate.Parameters.Add(pName);
                cmdUpdate.Parameters.Add(pSearchName);
                cmdUpdate.Parameters.Add(pSortOrder);
                cmdUpdate.Parameters.Add(pEmail);
                cmdUpdate.Parameters.Add(pId);

                // Delete and existence check bind the same pId object that the insert and update
                // use.
                cmdDelete.Parameters.Add(pId);

                cmdExistCheck.Parameters.Add(pId);

                if (isInit) {
                    // 전체 재동기화 전 테이블 데이터 모두 삭제
                    cmdDeleteAll.ExecuteNonQuery();
                }

                SQLiteDataReader reader;


                // These per-kind counts feed only the debug log at the end; the returned value is
                // the last statement's result.
                int insertCount = 0;
                int updateCount = 0;
                int deleteCount = 0;


                // Example: an item with createdAt null, updatedAt "" and a full deletedAt
                // timestamp fails the first test and is deleted. An item whose only date is a
                // five-character createdAt is treated as having no date and skipped.
                foreach (var item in data) {
                    if ((item.createdAt != null && item.createdAt.Length > 5) || (item.updatedAt != null && item.updatedAt.Length > 5)) {
                        //부서정보에 생성날짜나 수정날짜가 있으면 INSERT혹은 UPDATE

                        pId.Value = item.id;

                        // HasRows true means the id is already stored, so the item goes to the
                        // update branch; false sends it to the insert.
                        reader = cmdExistCheck.ExecuteReader();

                        if (!reader.HasRows) {

                            pId.Value = item.id;
                            pName.Value = item.name;
                            pSearchName.Value = item.searchName;
                            pSortOrder.Value = item.sortOrder;
                            pEmail.Value = item.email;
                            pCompanyId.Value = item.companyId;

                            result = cmdInsert.ExecuteNonQuery();
                            insertCount++;

                        } else {

                            // The update writes only name, searchName, sortOrder and email.
                            // companyId has no place in the UPDATE, so a stored row keeps its
                            // company.
                            pId.Value = item.id;
                            pName.Value = item.name;
                            pSearchName.Value = item.searchName;
                            pSortOrder.Value = item.sortOrder;
                            pEmail.Value = item.email;


                            result = cmdUpdate.ExecuteNonQuery();
                            updateCount++;

                        }
                        // Closed after the write so that the existence reader does not stay open
                        // into the next item.
                        reader.Close();

                    } else if (item.deletedAt != null && item.deletedAt.Length > 5) {
                        //부서정보에 삭제날짜가 있으면 DELETE
                        pId.Value = item.id;
                        result = cmdDelete.ExecuteNonQuery();
                        deleteCount++;
                    }
                }

                transaction.Commit();

                Logger.writeDebug("OrganizationSqliteData/SyncDepartment insertCount=" + insertCount + ",updateCount=" + updateCount + ",deleteCount=" + deleteCount);
            }

            // Only the last statement's affected-row count is returned, not a total; the totals
            // appear only in the debug log.
            return result;
        }

        /// <summary>
        /// Same upsert-or-delete flow as SyncDepartment, applied to TABLE_MEMBER and keyed by
        /// mem_id, which takes item.userId. Returns the last statement's affected-row count, or 0
        /// if no statement ran. With isInit the member table is emptied first in the same
        /// transaction.
        /// </summary>
        public int SyncUsers(List<UsersData> data, bool isInit) {
            Logger.writeDebug("OrganizationSqliteData/SyncUsers data.count=" + data.Count + " isInit=" + isInit);

            int result = 0;

            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {

                SQLiteCommand cmdInsert = mConnection.CreateCommand();
                SQLiteCommand cmdUpdate = mConnection.CreateCommand();
                SQLiteCommand cmdDelete = mConnection.CreateCommand();
                SQLiteCommand cmdExistCheck = mConnection.CreateCommand();
                SQLiteCommand cmdDeleteAll = mConnection.CreateCommand();

                string sql;

                // This column order fixes the required Add order of the 26 insert parameters
                // below. Adding or moving a column means moving the matching Add call and ? mark
                // as well.
                sql = "INSERT INTO " + TABLE_MEMBER + "(mem_id, repId, name, searchName, email, position, positionId, grade, gradeId, employeeNumber, thumbnail, mobileNo " +
                    "                                   , directTel, repTel, fax, customFieldA, customFieldB, customFieldC, customFieldD, customFieldE, job, selfInfo " +
                    "                                   , birthday, anniversary, companyid, status) " +
                    "VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";

                cmdInsert.CommandText = sql;

                // The update has 24 SET columns plus mem_id in the WHERE clause; companyid is left
                // out, so an existing member keeps its stored company.
                sql = "UPDATE " + TABLE_MEMBER + " SET name=?, repId=?, searchName=?, email=?, position=?, positionId=?, grade=?, gradeId=?, employeeNumber=?, thumbnail=?, mobileNo=?, directTel=?, repTel=?, fax=?, customFieldA=?, customFieldB=?, customFieldC=?, customFieldD=?, customFieldE=?, job=?, selfInfo=?, birthday=?, anniversary=?, status=? WHERE mem_id=?";
                cmdUpdate.CommandText = sql;

                sql = "DELETE FROM " + TABLE_MEMBER + " WHERE mem_id=?";
                cmdDelete.CommandText = sql;

                sql = "SELECT mem_id FROM " + TABLE_MEMBER + " WHERE mem_id=?";
                cmdExistCheck.CommandText = sql;

                sql = "DELETE FROM " + TABLE_MEMBER;
                cmdDeleteAll.CommandText = sql;

                // As in SyncDepartment, each parameter object is shared by the insert, update,
                // delete and existence-check commands.
                SQLiteParameter pMem_Id = cmdInsert.CreateParameter();
                SQLiteParameter pRepId = cmdInsert.CreateParameter();
                SQLiteParameter pName = cmdInsert.CreateParameter();
                SQLiteParameter pSearchName = cmdInsert.CreateParameter();
                SQLiteParameter pEmail = cmdInsert.CreateParameter();
                SQLiteParameter pPosition = cmdInsert.CreateParameter();
                SQLiteParameter pPositionId = cmdInsert.CreateParameter();
                SQLiteParameter pGrade = cmdInsert.CreateParameter();
                SQLiteParameter pGradeId = cmdInsert.CreateParameter();
                SQLiteParameter pEmployeeNumber = cmdInsert.CreateParameter();
                SQLiteParameter pThumbnail = cmdInsert.CreateParameter();
                SQLiteParameter pMobileNo = cmdInsert.CreateParameter();
                SQLiteParameter pDirectTel = cmdInsert.CreateParameter();
                SQLiteParameter pRepTel = cmdInsert.CreateParameter();
                SQLiteParameter pFax = cmdInsert.CreateParameter();
                SQLiteParameter pCustomFieldA = cmdInsert.CreateParameter();
                SQLiteParameter pCustomFieldB = cmdInsert.CreateParameter();
                SQLiteParameter pCustomFieldC = cmdInsert.CreateParameter();
                SQLiteParameter pCustomFieldD = cmdInsert.CreateParameter();
                SQLiteParameter pCustomFieldE = cmdInsert.CreateParameter();
                SQLiteParameter pJob = cmdInsert.CreateParameter();
                SQLiteParameter pSelfInfo = cmdInsert.CreateParameter();
                SQLiteParameter pBirthday = cmdInsert.CreateParameter();
                SQLiteParameter pAnniversary = cmdInsert.CreateParameter();
                SQLiteParameter pCompanyId = cmdInsert.CreateParameter();
                SQLiteParameter pUserStatus = cmdInsert.CreateParameter();

                cmdInsert.Parameters.Add(pMem_Id);
                cmdInsert.Parameters.Add(pRepId);
                cmdInsert.Parameters.Add(pName);
                cmdInsert.Parameters.Add(pSearchName);
                cmdInsert.Parameters.Add(pEmail);
                cmdInsert.Parameters.Add(pPosition);
                cmdInsert.Parameters.Add(pPositionId);
                cmdInsert.Parameters.Add(pGrade);
                cmdInsert.Parameters.Add(pGradeId);
                cmdInsert.Parameters.Add(pEmployeeNumber);
                cmdInsert.Parameters.Add(pThumbnail);
                cmdInsert.Parameters.Add(pMobileNo);
                cmdInsert.Parameters.Add(pDirectTel);
                cmdInsert.Parameters.Add(pRepTel);
                cmdInsert.Parameters.Add(pFax);
                cmdInsert.Parameters.Add(pCustomFieldA);
                cmdInsert.Parameters.Add(pCustomFieldB);
                cmdInsert.Parameters.Add(pCustomFieldC);
                cmdInsert.Parameters.Add(pCustomFieldD);
                cmdInsert.Parameters.Add(pCustomFieldE);
                cmdInsert.Parameters.Add(pJob);
                cmdInsert.Parameters.Add(pSelfInfo);
                cmdInsert.Parameters.Add(pBirthday);
                cmdInsert.Parameters.Add(pAnniversary);
                cmdInsert.Parameters.Add(pCompanyId);
                cmdInsert.Parameters.Add(pUserStatus);

                // The update's Add order follows its SET list, which puts name before repId,
                // unlike the insert. It ends with pMem_Id for the WHERE clause and skips
                // pCompanyId.
                cmdUpdate.Parameters.Add(pName);
                cmdUpdate.Parameters.Add(pRepId);
                cmdUpdate.Parameters.Add(pSearchName);
                cmdUpdate.Parameters.Add(pEmail);
                cmdUpdate.Parameters.Add(pPosition);
                cmdUpdate.Parameters.Add(pPositionId);
                cmdUpdate.Parameters.Add(pGrade);
                cmdUpdate.Parameters.Add(pGradeId);
                cmdUpdate.Parameters.Add(pEmployeeNumber);
                cmdUpdate.Parameters.Add(pThumbnail);
                cmdUpdate.Parameters.Add(pMobileNo);
                cmdUpdate.Parameters.Add(pDirectTel);
                cmdUpdate.Parameters.Add(pRepTel);
                cmdUpdate.Parameters.Add(pFax);
                cmdUpdate.Parameters.Add(pCustomFieldA);
                cmdUpdate.Parameters.Add(pCustomFieldB);
                cmdUpdate.Parameters.Add(pCustomFieldC);
                cmdUpdate.Parameters.Add(pCustomFieldD);
                cmdUpdate.Parameters.Add(pCustomFieldE);
                cmdUpdate.Parameters.Add(pJob);
                cmdUpdate.Parameters.Add(pSelfInfo);
                cmdUpdate.Parameters.Add(pBirthday);
                cmdUpdate.Parameters.Add(pAnniversary);
                cmdUpdate.Parameters.Add(pUserStatus);
                cmdUpdate.Parameters.Add(pMem_Id);

                // Delete and existence check both bind pMem_Id alone.
                cmdDelete.Parameters.Add(pMem_Id);

                cmdExistCheck.Parameters.Add(pMem_Id);

                if (isInit) {
                    // 전체 재동기화 전 테이블 데이터 모두 삭제
                    cmdDeleteAll.ExecuteNonQuery();
                }

                SQLiteDataReader reader;


                int insertCount = 0;
                int updateCount = 0;
                int deleteCount = 0;

                foreach (var item in data) {

                    // The same five-character rule as SyncDepartment decides between upsert,
                    // delete and skip.
                    if ((item.createdAt != null && item.createdAt.Length > 5) || (item.updatedAt != null && item.updatedAt.Length > 5)) {
                        //사용자 정보에 생성날짜나 수정날짜가 있으면 INSERT혹은 UPDATE

                        pMem_Id.Value = item.userId;


                        // pMem_Id holds item.userId at this point, so the check looks for that
                        // member.
                        reader = cmdExistCheck.ExecuteReader();

                        // Branch order is the reverse of SyncDepartment: an existing row is
                        // updated first, and a missing one is inserted in the else branch.
                        if (reader.HasRows) {
                            pMem_Id.Value = item.userId;
                            pRepId.Value = item.repId;
                            pName.Value = item.name;
                            pSearchName.Value = item.searchName;
                            pEmail.Value = item.email;
                            pPosition.Value = item.position;
                            pPositionId.Value = item.positionId;
                            pGrade.Value = item.grade;
                            pGradeId.Value = item.gradeId;
                            pEmployeeNumber.Value = item.employeeNumber;
                            pMobileNo.Value = item.mobileNo;
                            pDirectTel.Value = item.directTel;
                            pRepTel.Value = item.repTel;
                            pFax.Value = item.fax;
                            pThumbnail.Value = item.thumbnail;
                            // Custom fields go through GetCustomIsNullString, so every stored
                            // value carries a one-character prefix: null or "" becomes "2", and
                            // "Sales" becomes "1Sales".
                            pCustomFieldA.Value = GetCustomIsNullString(item.customFieldA);
                            pCustomFieldB.Value = GetCustomIsNullString(item.customFieldB);
                            pCustomFieldC.Value = GetCustomIsNullString(item.customFieldC);
                            pCustomFieldD.Value = GetCustomIsNullString(item.customFieldD);
                            pCustomFieldE.Value = GetCustomIsNullString(item.customFieldE);
                            pJob.Value = item.job;
                            pSelfInfo.Value = item.selfInfo;
                            pBirthday.Value = item.birthday;
                            pAnniversary.Value = item.anniversary;
                            pUserStatus.Value = item.status;

                            result = cmdUpdate.ExecuteNonQuery();
                            updateCount++;

                        } else {
                            pMem_Id.Value = item.userId;
                            pRepId.Value = item.repId;
                            pName.Value = item.name;
                            pSearchName.Value = item.searchName;
                            pEmail.Value = item.email;
                            pPosition.Value = item.position;
                            pPositionId.Value = item.positionId;
                            pGrade.Value = item.grade;
                            pGradeId.Value = item.gradeId;
                            pEmployeeNumber.Value = item.employeeNumber;
                            pMobileNo.Value = item.mobileNo;
                            pDirectTel.Value = item.directTel;
                            pRepTel.Value = item.repTel;
                            pFax.Value = item.fax;
                            pThumbnail.Value = item.thumbnail;
                            pCustomFieldA.Value = GetCustomIsNullString(item.customFieldA);
                            pCustomFieldB.Value = GetCustomIsNullString(item.customFieldB);
                            pCustomFieldC.Value = GetCustomIsNullString(item.customFieldC);
                            pCustomFieldD.Value = GetCustomIsNullString(item.customFieldD);
                            pCustomFieldE.Value = GetCustomIsNullString(item.customFieldE);
                            pJob.Value = item.job;
                            pSelfInfo.Value = item.selfInfo;
                            pBirthday.Value = item.birthday;
                            pAnniversary.Value = item.anniversary;
                            // pCompanyId is set only on the insert path because the UPDATE has no
                            // companyid column.
                            pCompanyId.Value = item.companyId;
                            pUserStatus.Value = item.status;

                            result = cmdInsert.ExecuteNonQuery();
                            insertCount++;

                        }
                        // The reader is closed whether the member was updated or inserted, before
                        // the next item runs a new check.
                        reader.Close();
                    } else if (item.deletedAt != null && item.deletedAt.Length > 5) {
                        //사용자 정보에 삭제날짜가 있으면 DELETE
                        pMem_Id.Value = item.userId;
                        result = cmdDelete.ExecuteNonQuery();
                        deleteCount++;
                    }
                }

                transaction.Commit();
                Logger.writeDebug("OrganizationSqliteData/SyncUsers insertCount=" + insertCount + ", updateCount=" + updateCount + ",deleteCount=" + deleteCount);
            }

            return result;
        }

        /// <summary>
        /// Maps a custom field to its stored form: null or "" gives "2", and any other text gives
        /// "1" followed by that text. The original text is recovered by dropping the first
        /// character of a "1"-prefixed value.
        /// </summary>
        private string GetCustomIsNullString(string src) {
            string result;
            if ((src == null) || src.Equals("")) {
                result = "2";
            } else {
                result = "1" + src;
            }

            return result;
        }

        /// <summary>
        /// Adds relation rows for each parent item. It writes one row per child department and one
        /// per member, each only when the child's createdAt is longer than five characters and no
        /// matching row is already stored. It never updates or deletes. In this class, relation
        /// rows are removed only by ClearRelationTables, DeleteAllTables and
        /// DeleteExistOrgCompanyData. Returns the last insert's affected-row count, or 0 if nothing
        /// was inserted.
        /// </summary>
        public int SyncRelation(List<RelationData> data) {
            Logger.writeDebug("OrganizationSqliteData/SyncRelation data.count=" + data.Count);

            int result = 0;

            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {
                SQLiteCommand cmdInsert = mConnection.CreateCommand();
                SQLiteCommand cmdExistCheckDept = mConnection.CreateCommand();
                SQLiteCommand cmdExistCheckUser = mConnection.CreateCommand();

                string sql;

                // Each relation row describes either a child department (child_depts_id set,
                // member columns null) or a member (child_member_id set, department columns null).
                // The tree queries later tell the two apart by which of these is null.
                sql = "INSERT INTO " + TABLE_RELATION + "(parent_id, child_depts_id, child_member_id, sortOrder, child_dept_sort, child_mem_sort, duty_id, duty_name, member_type, child_dept_sortFlag, companyid " +
                    ")  VALUES(?, ?, ?, ?, ?, ?, ?, ?, ?, ?, ?)";
                cmdInsert.CommandText = sql;

                // A department link counts as existing when parent, child department and company
                // all match. The member check below matches parent and member only and has no
                // company filter.
                sql = "SELECT parent_id FROM " + TABLE_RELATION + " WHERE parent_id=? AND child_depts_id=? AND Companyid=?";
                cmdExistCheckDept.CommandText = sql;

                sql = "SELECT parent_id FROM " + TABLE_RELATION + " WHERE parent_id=? AND child_member_id=?";
                cmdExistCheckUser.CommandText = sql;

                // All eleven parameter objects belong to the insert and are reused by the two
                // check commands.
                SQLiteParameter pParent_Id = cmdInsert.CreateParameter();
                SQLiteParameter pDepts_Id = cmdInsert.CreateParameter();
                SQLiteParameter pMember_Id = cmdInsert.CreateParameter();
                SQLiteParameter pSortOrder = cmdInsert.CreateParameter();
                SQLiteParameter pDeptsSort = cmdInsert.CreateParameter();
                SQLiteParameter pMemSort = cmdInsert.CreateParameter();
                SQLiteParameter pDutyId = cmdInsert.CreateParameter();
                SQLiteParameter pDutyName = cmdInsert.CreateParameter();
                SQLiteParameter pMemberType = cmdInsert.CreateParameter();
                SQLiteParameter pChilDeptSortFlag = cmdInsert.CreateParameter();
                SQLiteParameter pCompanyid = cmdInsert.CreateParameter();

                cmdInsert.Parameters.Add(pParent_Id);
                cmdInsert.Parameters.Add(pDepts_Id);
                cmdInsert.Parameters.Add(pMember_Id);
                cmdInsert.Parameters.Add(pSortOrder);
                cmdInsert.Parameters.Add(pDeptsSort);
                cmdInsert.Parameters.Add(pMemSort);
                cmdInsert.Parameters.Add(pDutyId);
                cmdInsert.Parameters.Add(pDutyName);
                cmdInsert.Parameters.Add(pMemberType);
                cmdInsert.Parameters.Add(pChilDeptSortFlag);
                cmdInsert.Parameters.Add(pCompanyid);

                // Because the checks reuse the insert's parameter objects, pParent_Id and
                // pCompanyid are set once per parent item and then drive both the checks and the
                // inserts.
                cmdExistCheckDept.Parameters.Add(pParent_Id);
                cmdExistCheckDept.Parameters.Add(pDepts_Id);
                cmdExistCheckDept.Parameters.Add(pCompanyid);

                cmdExistCheckUser.Parameters.Add(pParent_Id);
                cmdExistCheckUser.Parameters.Add(pMember_Id);


                int insertCount = 0;
                int updateCount = 0;

                // Declared outside the loops so that the member catch block can close whichever
                // reader was opened last.
                SQLiteDataReader innerReader = null;
                foreach (var item in data) {

                    // Set once per parent item, so every child row inserted for this item takes
                    // this parent id, sort order and company.
                    pParent_Id.Value = item.id;
                    pSortOrder.Value = item.sortOrder;
                    pCompanyid.Value = item.companyId;

                    foreach (var dItem in item.depts) {
                        // Department links are inserted only when createdAt is longer than five
                        // characters; updatedAt and deletedAt are not consulted here.
                        if (dItem.createdAt != null && dItem.createdAt.Length > 5) {

                            pDepts_Id.Value = dItem.id;
                            innerReader = cmdExistCheckDept.ExecuteReader();

                            if (!innerReader.HasRows) {
                                pDepts_Id.Value = dItem.id;
                                pDeptsSort.Value = dItem.sortOrder;
                                // sortFlag is compared with "true" ignoring case, so "True" or
                                // "TRUE" stores "1" and any other text stores "0". A null sortFlag
                                // throws NullReferenceException from ToLower. This loop has no
                                // catch, so that exception abandons the whole transaction.
                                if (dItem.sortFlag.ToLower().Equals("true")) {
                                    pChilDeptSortFlag.Value = "1";
                                } else {
                                    pChilDeptSortFlag.Value = "0";
                                }
                                // The parameters are shared, so the member-only columns must be
                                // nulled here. Otherwise values left over from an earlier member
                                // row would be written into this department row.
                                pMemSort.Value = null;
                                pDutyId.Value = null;
                                pDutyName.Value = null;

                                pMember_Id.Value = null;
                                pMemberType.Value = null;
                                result = cmdInsert.ExecuteNonQuery();
                                insertCount++;

                            } else {
                                Logger.writeDebug("OrganizationSqliteData/SyncRelation exist pParent_id =" + item.id + ", pDepts_id=" + dItem.id + ", pMember_id=null");
                            }
                            innerReader.Close();
                        }
                    }


                    foreach (var uItem in item.deptMembers) {
                        // Each member is wrapped in its own try. A SQLiteException is logged, the
                        // reader is closed, and the loop moves on, while the transaction stays
                        // open for the final commit.
                        try {
                            if (uItem.createdAt != null && uItem.createdAt.Length > 5) {

                                // The member check binds pMember_Id while pParent_Id still holds
                                // this item's id.
                                pMember_Id.Value = uItem.userId;
                                innerReader = cmdExistCheckUser.ExecuteReader();

                                if (!innerReader.HasRows) {
                                    // Mirror of the department branch: department-only columns are
                                    // cleared so that a department id set earlier does not end up
                                    // on this member row.
                                    pDepts_Id.Value = null;
                                    pDeptsSort.Value = null;
                                    pChilDeptSortFlag.Value = null;

                                    pMember_Id.Value = uItem.userId;
                                    pMemSort.Value = uItem.sortOrder;
                                    pDutyId.Value = uItem.dutyId;
                                    pDutyName.Value = uItem.dutyName;
                                    pMemberType.Value = uItem.memberType;

                                    result = cmdInsert.ExecuteNonQuery();
                                    insertCount++;
                                } else {
                                    Logger.writeDebug("OrganizationSqliteData/SyncRelation exist pParent_id =" + item.id + ", pDepts_id=null, pMember_id=" + uItem.userId);
                                }
                                innerReader.Close();
                            }
                        } catch (SQLiteException e) {
                            Logger.writeError("OrganizationSqliteData/SyncRelation SQLiteException - " + e.Message + ",  Parent_Id=" + item.id + ",  pMember_id=" + uItem.userId);
                            if (innerReader != null) {
                                innerReader.Close();
                            }
                        }
                    }
                }

                // The commit runs even if some member inserts failed and were only logged. A
                // department insert error is not caught and abandons the whole sync instead.
                transaction.Commit();

                Logger.writeDebug("OrganizationSqliteData/SyncRelation insertCount=" + insertCount + ",updateCount=" + updateCount);
            }

            return result;
        }

        /// <summary>
        /// Replaces the whole domain-code table: it deletes every row and then inserts each item,
        /// all in one transaction. A row that throws SQLiteException is logged, both with the
        /// item's values and with the values bound to the parameters, and then skipped. The table
        /// can therefore end with fewer rows than the list. Returns the last successful insert's
        /// affected-row count, or 0 for an empty list.
        /// </summary>
        public int SyncDomainCodes(List<DomainCodeData> data) {
            Logger.writeDebug("OrganizationSqliteData/SyncDomainCodes data.count=" + data.Count);

            int result = 0;

            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {

                SQLiteCommand cmdInsert = mConnection.CreateCommand();
                SQLiteCommand cmdDelete = mConnection.CreateCommand();
                string sql;

                sql = "INSERT INTO " + TABLE_DOMAIN_CODES + "( " +
                      " id, code, name, codeType, sortOrder, companyId " +
                      ") " +
                      " VALUES( ?, ?, ?, ?, ?, ? )";

                cmdInsert.CommandText = sql;

                sql = "DELETE FROM " + TABLE_DOMAIN_CODES;
                cmdDelete.CommandText = sql;

                // Unlike the other Sync methods there is no update or existence check; every item
                // is inserted fresh after the wipe.
                SQLiteParameter pId = cmdInsert.CreateParameter();
                SQLiteParameter pCode = cmdInsert.CreateParameter();
                SQLiteParameter pName = cmdInsert.CreateParameter();
                SQLiteParameter pCodeType = cmdInsert.CreateParameter();
                SQLiteParameter pSortOrder = cmdInsert.CreateParameter();
                SQLiteParameter pCompanyId = cmdInsert.CreateParameter();

                cmdInsert.Parameters.Add(pId);
                cmdInsert.Parameters.Add(pCode);
                cmdInsert.Parameters.Add(pName);
                cmdInsert.Parameters.Add(pCodeType);
                cmdInsert.Parameters.Add(pSortOrder);
                cmdInsert.Parameters.Add(pCompanyId);

                int insertCount = 0;

                // The wipe runs before the loop whatever the input, so an empty list leaves the
                // table empty after the commit.
                cmdDelete.ExecuteNonQuery();


                foreach (var item in data) {
                    try {
                        pId.Value = item.id;
                        pCode.Value = item.code;
                        pName.Value = item.name;
                        pCodeType.Value = item.codeType;
                        pSortOrder.Value = item.sortOrder;
                        pCompanyId.Value = item.companyId;

                        // An insert failure leaves insertCount unchanged, so the logged count can
                        // be lower than data.Count.
                        result = cmdInsert.ExecuteNonQuery();

                        insertCount++;
                    } catch (SQLiteException e) {
                        Logger.writeError("SyncDomainCodes insert SQLiteException " + e.Message);
                        Logger.writeError("[params org id=" + item.id + ", code=" + item.code + ", name=" + item.name + ", codeType=" + item.codeType + "]");
                        Logger.writeError("[params dest id=" + pId.Value + ", code=" + pCode.Value + ", name=" + pName.Value + ", codeType=" + pCodeType.Value + "]");
                    }
                }

                transaction.Commit();

                Logger.writeDebug("OrganizationSqliteData/SyncDomainCodes insertCount=" + insertCount);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the UsersInfoMap singleton from the member table. Returns the number of joined
        /// rows read, which can exceed the number of members, because a member linked to several
        /// departments appears once per relation row.
        /// </summary>
        public int GetUserInfoMap() {
            SQLiteCommand command = mConnection.CreateCommand();

            int count = 0;

            string query;


            // The inner query left-joins each member to its relation rows, with duty_name resolved
            // from domain_codes by duty_id, and to its position and grade names from domain_codes.
            // The outer query adds the department name through the relation's parent_Id. A member
            // with no relation still appears once, with empty department fields. Rows are ordered
            // by member name, then department name.
            query = "SELECT u.mem_id, u.name, u.email, u.directTel, u.mobileNo, u.repTel, u.fax, u.position, " +
                    "u.thumbnail, d.name as deptName,  d.id as deptId , u.memberType, u.companyid, u.repId, u.job " +
                    ", u.selfInfo, u.birthday, u.anniversary, u.grade, u.duty_name" +
                "  FROM ( " +
                "SELECT u.mem_id, u.repId, u.name, u.email, u.directTel, u.mobileNo, u.repTel, u.fax, pc.name as position, " +
                    "u.thumbnail , r.parent_Id as deptsId , r.member_type as memberType, u.companyid, u.job, u.selfInfo, u.birthday, u.anniversary, gc.name as grade " +
                    ", r.duty_name " +
                "        FROM " + TABLE_MEMBER + " u LEFT JOIN (select r.child_member_id, r.member_type, r.parent_Id, dc.name as duty_name from relation r left join domain_codes dc on r.duty_id=dc.id) r ON u.[mem_id] = r.[child_member_id] " +
                "        left outer join domain_codes pc on u.positionId=pc.id " +
                "        left outer join domain_codes gc on u.gradeId=gc.id) u " +
                "        LEFT JOIN " + TABLE_DEPARTMENT + " d " +
                " ON u.deptsId = d.id ORDER BY u.name, d.name";


            Logger.writeDebug("OrganizationSqliteData/GetUserInfoMap query=" + query);
            command.CommandText = query;


            UserInfoModel userInfoModel = null;

            using (SQLiteDataReader reader = command.ExecuteReader()) {
                // The old map is cloned before it is cleared so that each user's PcConnectFlag and
                // MobileConnectFlag can be carried over to the rebuilt entry. Hashtable.Clone is
                // shallow, so the clone holds the old UserInfoModel objects themselves.
                Hashtable oldUserInfoMap = (Hashtable)UsersInfoMap.Instance().usersInfoMap.Clone();
                UsersInfoMap.Instance().usersInfoMap.Clear();

                // Each row is one member–relation pair; a member with two department links yields
                // two rows and adds 2 to count.
                while (reader.Read()) {
                    // Column indexes follow the outer SELECT: 0 mem_id, 1 name, 2 email, 3
                    // directTel, 4 mobileNo, 5 repTel, 6 fax, 7 position name, 8 thumbnail, 9
                    // deptName, 10 deptId, 11 memberType, 12 companyid, 13 repId, 14 job, 15
                    // selfInfo, 16 birthday, 17 anniversary, 18 grade name, 19 duty_name.
                    userInfoModel = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[reader.GetValue(0).ToString()];

                    // When StringUtil.isNotEmpty reports an entry for this user already built in
                    // this pass, the row only contributes another department entry. That entry is
                    // added unless one with the same department id, name, member type and duty
                    // name is already in Depts.
                    if (GroupOffice.Util.StringUtil.isNotEmpty(userInfoModel)) {
                        var tmpDepts = new UserInfoDeptsModel();
                        tmpDepts.DepartmentName = reader.GetValue(9).ToString();
                        tmpDepts.DepartmentId = reader.GetValue(10).ToString();
                        tmpDepts.MemberType = reader.GetValue(11).ToString();
                        tmpDepts.DutyName = reader.GetValue(19).ToString();

                        var depts = userInfoModel.Depts;
                        if (!depts.Exists(x => x.DepartmentId.Equals(tmpDepts.DepartmentId) && x.DepartmentName.Equals(tmpDepts.DepartmentName) && x.MemberType.Equals(tmpDepts.MemberType) && x.DutyName.Equals(tmpDepts.DutyName))) {
                            userInfoModel.Depts.Add(tmpDepts);
                        }

                    } else {
                        // The first row seen for a user creates the model with its personal fields
                        // and its first department entry.
                        userInfoModel = new UserInfoModel();
                        userInfoModel.UserId = reader.GetValue(0).ToString();
                        userInfoModel.Name = reader.GetValue(1).ToString();
                        userInfoModel.Email = reader.GetValue(2).ToString();
                        userInfoModel.DirectTel = reader.GetValue(3).ToString();
                        userInfoModel.MobileNo = reader.GetValue(4).ToString();
                        userInfoModel.RepTel = reader.GetValue(5).ToString();
                        userInfoModel.Fax = reader.GetValue(6).ToString();
                        userInfoModel.Position = reader.GetValue(7).ToString();
                        // The stored thumbnail text is appended to
                        // UrlManager.getDefaultServerURL(), so an empty thumbnail yields just the
                        // server URL.
                        userInfoModel.Thumbnail = UrlManager.getDefaultServerURL() + reader.GetValue(8).ToString();
                        userInfoModel.CompanyId = reader.GetValue(12).ToString();
                        userInfoModel.RepId = reader.GetValue(13).ToString();
                        userInfoModel.Job = reader.GetValue(14).ToString();
                        userInfoModel.SelfInfo = reader.GetValue(15).ToString();
                        userInfoModel.Birthday = reader.GetValue(16).ToString();
                        userInfoModel.Anniversary = reader.GetValue(17).ToString();
                        userInfoModel.Grade = reader.GetValue(18).ToString();

                        var tmpDepts = new UserInfoDeptsModel();
                        tmpDepts.DepartmentName = reader.GetValue(9).ToString();
                        tmpDepts.DepartmentId = reader.GetValue(10).ToString();
                        tmpDepts.MemberType = reader.GetValue(11).ToString();
                        tmpDepts.DutyName = reader.GetValue(19).ToString();

                        userInfoModel.Depts.Add(tmpDepts);

                        // Connection flags come from the previous map, so a rebuild keeps them for
                        // every user still in the table. Users that are no longer returned by the
                        // query are not carried over.
                        if (oldUserInfoMap[userInfoModel.UserId] != null) {
                            userInfoModel.PcConnectFlag = ((UserInfoModel)oldUserInfoMap[userInfoModel.UserId]).PcConnectFlag;
                            userInfoModel.MobileConnectFlag = ((UserInfoModel)oldUserInfoMap[userInfoModel.UserId]).MobileConnectFlag;
                        }
                        UsersInfoMap.Instance().AddUserInfo(userInfoModel.UserId, userInfoModel);
                    }

                    count++;
                }
            }

            Logger.writeDebug("OrganizationSqliteData/GetUserInfoMap complete result=" + count);
            return count;
        }

        /// <summary>
        /// Returns the chain of department ids from a start department up to the top, built by
        /// repeatedly calling GetParentDeptId. The start is firstDeptId or, when that is null or
        /// empty, the first department in the current user's UsersInfoMap entry. Example: start 30,
        /// whose parent is 20, whose parent is 10, which has no parent row, gives [30, 20, 10]. The
        /// list is empty when the current user is missing from the map or has no departments.
        /// </summary>
        private List<string> GetSessionDepartmentTree(string firstDeptId) {
            List<string> lists = new List<string>();

            // The current user must already be in UsersInfoMap, which GetUserInfoMap fills;
            // otherwise no node is pre-expanded by the trees that use this chain.
            UserInfoModel model = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[ApplicationCommonData.data.My.UserId];
            if (model != null) {
                if (model.Depts != null && model.Depts.Count > 0) {
                    string deptid = "";
                    if (firstDeptId == string.Empty || firstDeptId == null || "".Equals(firstDeptId)) {
                        deptid = model.Depts[0].DepartmentId;
                    } else {
                        deptid = firstDeptId;
                    }

                    // The walk stops when GetParentDeptId returns "". That also happens when
                    // parent_id is NULL, because DBNull converts to an empty string.
                    while (deptid != null && !"".Equals(deptid)) {
                        lists.Add(deptid);
                        deptid = GetParentDeptId(deptid);
                    }
                }
            }

            return lists;
        }


        /// <summary>
        /// Returns the parent_id of the first relation row whose child_depts_id is deptId, or ""
        /// when there is none. A department linked under several parents uses only the first row
        /// the reader returns.
        /// </summary>
        private string GetParentDeptId(string deptId) {
            SQLiteCommand deptCommand = mConnection.CreateCommand();
            string query;

            // A new command is created for every step of the walk, so a chain of n departments
            // runs n queries.
            query = "SELECT parent_id FROM relation WHERE child_depts_id=@deptId";
            deptCommand.CommandText = query;
            deptCommand.Parameters.AddWithValue("@deptId", deptId);

            using (SQLiteDataReader reader = deptCommand.ExecuteReader()) {
                while (reader.Read()) {
                    return reader.GetValue(0).ToString();
                }
            }

            return "";
        }


        /// <summary>
        /// Builds the tree for one company. The top level holds the company's root members and
        /// departments, meaning the relation rows whose parent_id is the smallest parent_id of that
        /// company. Every department below is filled recursively by SelectSubOrganization. Unlike
        /// SelectOrganization, every top-level department or company node starts expanded, whether
        /// or not it lies on the current user's chain. Members missing from UsersInfoMap are left
        /// out.
        /// </summary>
        public OrganizationModel SelectOrganizationByCompany(string firstDeptId, string companyId) {
            SQLiteCommand command = mConnection.CreateCommand();

            int count = 0;

            List<string> sessionDepts = GetSessionDepartmentTree(firstDeptId);

            string sortOption;
            // companyConfig.SortFlag is read directly, so the company needs a config entry whose
            // SortFlag is set.
            CompanyConfigInfo companyConfig = ApplicationConfigData.GetConfig().GetCompanyConfig(companyId);
            // The member sort column is chosen per company: child_mem_sort when SortFlag is "1",
            // the company's DeptOrderConfigByString when department order config is in use, and
            // positionCode otherwise. The chosen text is placed straight into ORDER BY, so it must
            // name a column of the inner select.
            if (companyConfig.SortFlag.Equals("1")) {
                sortOption = "child_mem_sort";
            } else if (ApplicationConfigData.GetConfig().isDeptOrderConfigUse(companyId)) {
                sortOption = companyConfig.DeptOrderConfigByString;
            } else {
                sortOption = "positionCode";
            }

            string query;

            // Two branches are unioned. Type 1 rows are members directly under the root
            // (child_depts_id null or -1), joined to Member and to the POSITION, GRADE and DUTY
            // codes. Type 2 rows are departments under the root (child_member_id null or -1), with
            // the member-only columns filled by constants. ORDER BY type lists all members before
            // all departments. A member without a code gets 9999 for positionCode, gradeCode and
            // titleCode, so under positionCode ordering it follows members whose code has a lower
            // sortOrder.
            query = "SELECT child_depts_id, child_member_id, deptName, email, directTel, mobileNo, repTel, fax, child_dept_sortFlag, child_dept_sort, child_mem_sort " +
                    ", positionCode, gradeCode, titleCode, empCode, memberType, companyid, isCompany " +
                    "FROM ( " +
                    "  SELECT r.child_depts_id, r.child_member_id, null as deptName,  m.name as memName, m.email as email, m.directTel as directTel, m.mobileNo as mobileNo, m.repTel as repTel, m.fax as fax " +
                    ",1 as type, 0 as child_dept_sort, r.child_mem_sort, ifnull(position.sortOrder,9999) as positionCode " +
                    ", ifnull(grade.sortOrder,9999) as gradeCode, ifnull(duty.sortOrder,9999) as titleCode, m.employeeNumber as empCode, null as child_dept_sortFlag, r.member_type as memberType, r.companyid, 0 as isCompany " +
                    ", m.customFieldA, m.customFieldB, m.customFieldC, m.customFieldD, m.customFieldE " +
                    "        FROM Relation r inner JOIN Member m ON r.child_member_id = m.mem_id AND r.companyid = m.companyid " +
                    "          LEFT OUTER join (select * from Domain_Codes where codeType = 'POSITION') as position on m.positionId  = position.id " +
                    "          LEFT OUTER join (select * from Domain_Codes where codeType = 'GRADE' ) as grade on m.gradeId  = grade.id " +
                    "          LEFT OUTER join (select * from Domain_Codes where codeType = 'DUTY' ) as duty on r.duty_id = duty.id " +
                    "        WHERE r.parent_id=(SELECT MIN(parent_id) FROM Relation WHERE companyid = @companyId) AND r.companyid = @companyId and ifnull(r.child_depts_id,-1) == -1 " +
                    "union " +
                    " SELECT r.child_depts_id, r.child_member_id, d.[name] as deptName, '' as memName, d.email as email,  " +
                    " '' as directTel, '' as mobileNo, '' as repTel, '' as fax, 2 as type, r.child_dept_sort, 0 as child_mem_sort, 0 as positionCode " +
                    ", 0 as gradeCode, 0 as titleCode, 0 as empCode, r.child_dept_sortFlag, '' as memberType, r.companyid, d.isCompany " +
                    ", '' as customFieldA, '' as customFieldB, '' as customFieldC, '' as customFieldD, '' as customFieldE " +
                    "FROM Relation r LEFT JOIN Department d  " +
                    " ON r.child_depts_id = d.id AND r.companyid = d.companyid WHERE r.parent_id=(SELECT MIN(parent_id) FROM Relation WHERE companyid = @companyId) AND r.companyid = @companyId and ifnull(r.child_member_id,-1) == -1 " +
                    " " +
                    ") " +
                    "ORDER BY type, " + sortOption + ", child_dept_sort, memName";

            Logger.writeDebug("OrganizationSqliteData/SelectOrganizationByCompany query=" + query);
            command.CommandText = query;
            // @companyId appears four times in the query and is bound once by name.
            command.Parameters.AddWithValue("@companyId", companyId);

            OrganizationModel orgModel = new OrganizationModel();

            using (SQLiteDataReader reader = command.ExecuteReader()) {

                while (reader.Read()) {

                    // Column indexes follow the outer SELECT: 0 child_depts_id, 1 child_member_id,
                    // 2 deptName, 3 email, 8 child_dept_sortFlag, 16 companyid, 17 isCompany. An
                    // empty column 0 marks a member row; anything else is a department row.
                    if (reader.GetValue(0) == null || reader.GetValue(0).ToString().Equals("")) {

                        OrgaPersonViewModel person;
                        // A member whose id ExistGroupInUser reports is shown with the self-info
                        // view model and starts selected; other members get the plain person view
                        // model.
                        if (ApplicationCommonData.data.GroupCompany.ExistGroupInUser(reader.GetValue(1).ToString())) {
                            person = new OrgaSelfInfoViewModel();
                            person.IsSelected = true;
                        } else {
                            person = new OrgaPersonViewModel();
                        }

                        person.UserInfo = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[reader.GetValue(1).ToString()];
                        // Members unknown to UsersInfoMap are skipped, so GetUserInfoMap must have
                        // run first. The continue also skips count++.
                        if (person.UserInfo == null) {
                            continue;
                        }

                        person.depth = 0;
                        // companyDepth comes from the row's company through getCompanyDepth and is
                        // 0 when it cannot be read.
                        person.companyDepth = getCompanyDepth(reader.GetValue(16).ToString());

                        orgModel.Children.Add(person);
                    } else {
                        // isCompany "0" gives a plain department node. Any other value, including
                        // "" when the left join found no Department row, gives a company node.
                        // Both kinds are expanded and filled the same way.
                        if (reader.GetValue(17).ToString().Equals("0")) {
                            OrgaDepartmentViewModel dept = new OrgaDepartmentViewModel();
                            dept.DepartmentName = reader.GetValue(2).ToString();
                            dept.DeptId = reader.GetValue(0).ToString();
                            dept.DeptEmail = reader.GetValue(3).ToString();

                            dept.CompanyId = reader.GetValue(16).ToString();

                            dept.depth = 0;
                            dept.companyDepth = getCompanyDepth(dept.CompanyId);
                            dept.IsExpanded = true;
                            // Column 8 is this department's child_dept_sortFlag, which becomes the
                            // sortFlag for ordering its own children. Recursion starts at depth 1,
                            // just below this top-level node.
                            SelectSubOrganization(dept.DeptId, 1, reader.GetValue(8).ToString(), dept.Children, sessionDepts, reader.GetValue(16).ToString());

                            // ChildCount is the number of direct children as text, taken after the
                            // recursive fill.
                            dept.ChildCount = dept.Children.Count.ToString();

                            orgModel.Children.Add(dept);
                        } else {
                            OrgCompanyViewModel company = new OrgCompanyViewModel();
                            company.DepartmentName = reader.GetValue(2).ToString();
                            company.DeptId = reader.GetValue(0).ToString();
                            company.CompanyId = reader.GetValue(16).ToString();
                            company.DeptEmail = reader.GetValue(3).ToString();

                            company.depth = 0;
                            company.companyDepth = getCompanyDepth(company.CompanyId);
                            company.IsExpanded = true;

                            SelectSubOrganization(company.DeptId, 1, reader.GetValue(8).ToString(), company.Children, sessionDepts, reader.GetValue(16).ToString());

                            company.ChildCount = company.Children.Count.ToString();

                            orgModel.Children.Add(company);
                        }

                    }

                    count++;
                }
            }

            Logger.writeDebug("OrganizationSqliteData/SelectOrganizationByCompany complete ");

            return orgModel;
        }

        /// <summary>
        /// Builds the same kind of tree as SelectOrganizationByCompany but without a company
        /// filter. The root is the smallest parent_id in the whole relation table. Only top-level
        /// nodes on the current user's chain from GetSessionDepartmentTree start expanded. With
        /// more than one company in the group, members are always sorted by child_mem_sort. With
        /// one company, the sort follows that company's config as in SelectOrganizationByCompany.
        /// </summary>
        public OrganizationModel SelectOrganization(string firstDeptId) {
            SQLiteCommand command = mConnection.CreateCommand();

            int count = 0;

            List<string> sessionDepts = GetSessionDepartmentTree(firstDeptId);
            string sortOption;
            if (ApplicationCommonData.data.GroupCompany.GetAllCompaniesCount() > 1) {
                sortOption = "child_mem_sort";
            } else {
                var companyId = ApplicationCommonData.data.CurruntCompany.CompanyId;
                CompanyConfigInfo CompanyConfig = ApplicationConfigData.GetConfig().GetCompanyConfig(companyId);
                if (CompanyConfig.SortFlag.Equals("1")) {
                    sortOption = "child_mem_sort";
                } else if (ApplicationConfigData.GetConfig().isDeptOrderConfigUse(companyId)) {
                    sortOption = CompanyConfig.DeptOrderConfigByString;
                } else {
                    sortOption = "positionCode";
                }
             
            }

            string query;


            // Example: company link rows written by InsertCompanyRelation have parent_id -1, so
            // once they exist MIN(parent_id) is -1 unless a smaller id is stored, and the top
            // level then holds those company nodes. Domain codes are joined here without a company
            // filter.
            query = "SELECT child_depts_id, child_member_id, deptName, email, directTel, mobileNo, repTel, fax, child_dept_sortFlag, child_dept_sort, child_mem_sort " +
                    ", positionCode, gradeCode, titleCode, empCode, memberType, companyid, isCompany " +
                    "FROM ( " +
                    "  SELECT r.child_depts_id, r.child_member_id, null as deptName,  m.name as memName, m.email as email, m.directTel as directTel, m.mobileNo as mobileNo, m.repTel as repTel, m.fax as fax " +
                    ",1 as type, 0 as child_dept_sort, r.child_mem_sort, ifnull(position.sortOrder,9999) as positionCode " +
                    ", ifnull(grade.sortOrder,9999) as gradeCode, ifnull(duty.sortOrder,9999) as titleCode, m.employeeNumber as empCode, null as child_dept_sortFlag, r.member_type as memberType, r.companyid, 0 as isCompany " +
                    ", m.customFieldA, m.customFieldB, m.customFieldC, m.customFieldD, m.customFieldE " +
                    "        FROM Relation r inner JOIN Member m ON r.child_member_id = m.mem_id AND r.companyid = m.companyid " +
                    "          LEFT OUTER join (select * from Domain_Codes where codeType = 'POSITION') as position on m.positionId  = position.id " +
                    "          LEFT OUTER join (select * from Domain_Codes where codeType = 'GRADE' ) as grade on m.gradeId  = grade.id " +
                    "          LEFT OUTER join (select * from Domain_Codes where codeType = 'DUTY' ) as duty on r.duty_id = duty.id " +
                    "        WHERE r.parent_id=(SELECT MIN(parent_id) FROM Relation) and ifnull(r.child_depts_id,-1) == -1 " +
                    "union " +
                    " SELECT r.child_depts_id, r.child_member_id, d.[name] as deptName, '' as memName, d.email as email,  " +
                    "'' as directTel, '' as mobileNo, '' as repTel, '' as fax, 2 as type, r.child_dept_sort, 0 as child_mem_sort, 0 as positionCode " +
                    ", 0 as gradeCode, 0 as titleCode, 0 as empCode, r.child_dept_sortFlag, '' as memberType, r.companyid, d.isCompany " +
                    ", '' as customFieldA, '' as customFieldB, '' as customFieldC, '' as customFieldD, '' as customFieldE " +
                    "FROM Relation r LEFT JOIN Department d  " +
                    " ON r.child_depts_id = d.id AND r.companyid = d.companyid WHERE r.parent_id=(SELECT MIN(parent_id) FROM Relation) and ifnull(r.child_member_id,-1) == -1 " +
                    ") " +
                    "ORDER BY type, " + sortOption + ", child_dept_sort, memName";

            Logger.writeDebug("OrganizationSqliteData/SelectOrganization query=" + query);
            command.CommandText = query;

            OrganizationModel orgModel = new OrganizationModel();

            using (SQLiteDataReader reader = command.ExecuteReader()) {

                while (reader.Read()) {

                    // Same column layout and member/department split as
                    // SelectOrganizationByCompany.
                    if (reader.GetValue(0) == null || reader.GetValue(0).ToString().Equals("")) {

                        OrgaPersonViewModel person;
                        if (ApplicationCommonData.data.GroupCompany.ExistGroupInUser(reader.GetValue(1).ToString())) {
                            person = new OrgaSelfInfoViewModel();
                            person.IsSelected = true;
                        } else {
                            person = new OrgaPersonViewModel();
                        }

                        person.UserInfo = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[reader.GetValue(1).ToString()];
                        if (person.UserInfo == null) {
                            continue;
                        }

                        person.depth = 0;
                        person.companyDepth = getCompanyDepth(reader.GetValue(16).ToString());

                        orgModel.Children.Add(person);
                    } else {
                        if (reader.GetValue(17).ToString().Equals("0")) {
                            OrgaDepartmentViewModel dept = new OrgaDepartmentViewModel();
                            dept.DepartmentName = reader.GetValue(2).ToString();
                            dept.DeptId = reader.GetValue(0).ToString();
                            dept.DeptEmail = reader.GetValue(3).ToString();

                            dept.CompanyId = reader.GetValue(16).ToString();

                            dept.depth = 0;
                            dept.companyDepth = getCompanyDepth(dept.CompanyId);
                            // A top-level node starts expanded only when its id is in
                            // sessionDepts. With chain [30, 20, 10], only whichever of those ids
                            // sits at the top level opens here.
                            if (CheckSessionDepts(sessionDepts, dept.DeptId)) {

                                dept.IsExpanded = true;
                            }
                            // Children are loaded even when the node starts collapsed; expansion
                            // at each level below again depends on sessionDepts.
                            SelectSubOrganization(dept.DeptId, 1, reader.GetValue(8).ToString(), dept.Children, sessionDepts, reader.GetValue(16).ToString());

                            dept.ChildCount = dept.Children.Count.ToString();

                            orgModel.Children.Add(dept);
                        } else {
                            OrgCompanyViewModel company = new OrgCompanyViewModel();
                            company.DepartmentName = reader.GetValue(2).ToString();
                            company.DeptId = reader.GetValue(0).ToString();
                            company.DeptEmail = reader.GetValue(3).ToString();

                            company.CompanyId = reader.GetValue(16).ToString();

                            company.depth = 0;
                            company.companyDepth = getCompanyDepth(company.CompanyId);
                            if (CheckSessionDepts(sessionDepts, company.DeptId)) {
                                company.IsExpanded = true;
                            }

                            SelectSubOrganization(company.DeptId, 1, reader.GetValue(8).ToString(), company.Children, sessionDepts, reader.GetValue(16).ToString());

                            company.ChildCount = company.Children.Count.ToString();

                            orgModel.Children.Add(company);
                        }

                    }

                    count++;
                }
            }

            Logger.writeDebug("OrganizationSqliteData/SelectOrganization complete ");
            return orgModel;
        }

        /// <summary>
        /// Returns true when dest equals any id in the chain, compared as ordinal strings; an empty
        /// list always gives false.
        /// </summary>
        private bool CheckSessionDepts(List<string> depts, string dest) {
            bool result = false;
            foreach (string dept in depts) {
                if (dept.Equals(dest)) {
                    result = true;
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Chooses the ORDER BY column for a department's children. sortFlag "1" gives
        /// child_mem_sort. Otherwise, with a non-null companyId whose department order config is in
        /// use, it gives that company's DeptOrderConfigByString. Otherwise it gives positionCode.
        /// sortFlag comes from a reader value's ToString(), so DBNull arrives as "" and takes the
        /// non-"1" branches.
        /// </summary>
        private string GetOrgSortOptionString(string sortFlag, string companyId) {

            string result;

            if (sortFlag.Equals("1")) {
                result = "child_mem_sort";
            } else if ((companyId != null) && ApplicationConfigData.GetConfig().isDeptOrderConfigUse(companyId)) {
                result = ApplicationConfigData.GetConfig().GetCompanyConfig(companyId).DeptOrderConfigByString;
            } else {
                result = "positionCode";
            }

            return result;
        }

        /// <summary>
        /// Parses the company's GroupDepth from GroupCompany as an int. Whatever GetCompanyInfo or
        /// int.Parse throws, such as for an unknown id or non-numeric text, is logged and 0 is
        /// returned.
        /// </summary>
        private int getCompanyDepth(string companyId) {
            int depth = 0;

            try {
                depth = int.Parse(ApplicationCommonData.data.GroupCompany.GetCompanyInfo(companyId).GroupDepth);
            } catch (Exception e) {
                Logger.writeError("getCompanyDepth not found company id=" + companyId + " ex=" + e.Message);
            }

            return depth;
        }

        /// <summary>
        /// Appends the members and sub-departments of deptId to data and recurses into each
        /// sub-department with depth + 1, so a department node's Children hold its whole subtree
        /// when the call returns. The recursion ends only at departments without child department
        /// rows, so the relation rows must form a tree without cycles. sortFlag is the parent
        /// link's child_dept_sortFlag and picks the member sort column through
        /// GetOrgSortOptionString.
        /// </summary>
        private void SelectSubOrganization(string deptId, int depth, string sortFlag, CompositeCollection data, List<string> sessionDepts, string companyId) {

            SQLiteCommand command = mConnection.CreateCommand();


            // This differs from the root queries in three ways. Position, grade and duty codes are
            // filtered to companyId. Departments use an inner join, so a link to a missing
            // department yields no row. No companyid or isCompany column is returned. memName and
            // the custom fields exist only in the inner select, where the outer ORDER BY can still
            // reach them.
            string query = "SELECT child_depts_id, child_member_id, deptName, email, directTel, mobileNo, repTel, fax, child_dept_sortFlag, child_dept_sort, child_mem_sort " +
                 ", positionCode, gradeCode, titleCode, empCode, memberType " +
                 "FROM ( " +
                 "  SELECT r.child_depts_id, r.child_member_id, null as deptName,  m.name as memName, m.email as email, m.directTel as directTel, m.mobileNo as mobileNo, m.repTel as repTel, m.fax as fax " +
                 ",1 as type, 0 as child_dept_sort, r.child_mem_sort, ifnull(position.sortOrder,9999) as positionCode " +
                 ", ifnull(grade.sortOrder,9999) as gradeCode, ifnull(duty.sortOrder, 9999) as titleCode, m.employeeNumber as empCode, null as child_dept_sortFlag, r.member_type as memberType " +
                 ", m.customFieldA, m.customFieldB, m.customFieldC, m.customFieldD, m.customFieldE " +
                 "  FROM Relation r inner JOIN Member m ON r.child_member_id = m.mem_id AND r.companyid = m.companyid " +
                 "   LEFT OUTER join (select * from Domain_Codes where codeType = 'POSITION' AND companyid=@companyId ) as position on m.positionId  = position.id " +
                 "   LEFT OUTER join (select * from Domain_Codes where codeType = 'GRADE' AND companyid=@companyId) as grade on m.gradeId  = grade.id " +
                 "   LEFT OUTER join (select * from Domain_Codes where codeType = 'DUTY' AND companyid=@companyId) as duty on r.duty_id = duty.id " +
                 "  WHERE r.parent_id=@deptId AND ifnull(r.child_depts_id,-1) == -1 " +
                 "UNION " +
                 "  SELECT r.child_depts_id, r.child_member_id, d.[name] as deptName, '' as memName, d.email as email, " +
                 "'' as directTel, '' as mobileNo, '' as repTel, '' as fax, 2 as type, r.child_dept_sort, 0 as child_mem_sort, 0 as positionCode " +
                 ", 0 as gradeCode, 0 as titleCode, 0 as empCode, r.child_dept_sortFlag, '' as memberType " +
                 ", '' as customFieldA, '' as customFieldB, '' as customFieldC, '' as customFieldD, '' as customFieldE " +
                 "  FROM Relation r Inner JOIN Department d  " +
                 "    ON r.child_depts_id = d.id AND r.companyid = d.companyid WHERE r.parent_id=@deptId AND ifnull(r.child_member_id,-1) == -1 " +
                 ") " +
                 "ORDER BY type, " + GetOrgSortOptionString(sortFlag, companyId) + ",child_dept_sort,  memName";

            command.CommandText = query;
            // @companyId filters only the domain-code joins; relation rows are selected by @deptId
            // alone.
            command.Parameters.AddWithValue("@companyId", companyId);
            command.Parameters.AddWithValue("@deptId", deptId);

            using (SQLiteDataReader reader = command.ExecuteReader()) {

                while (reader.Read()) {
                    // Trim means a column 0 made only of blanks also counts as a member row here,
                    // unlike in the root methods.
                    if (reader.GetValue(0) == null || reader.GetValue(0).ToString().Trim().Equals("")) {
                        OrgaPersonViewModel person;
                        if (ApplicationCommonData.data.GroupCompany.ExistGroupInUser(reader.GetValue(1).ToString())) {
                            person = new OrgaSelfInfoViewModel();
                            person.IsSelected = true;
                        } else {
                            person = new OrgaPersonViewModel();
                        }

                        person.UserInfo = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[reader.GetValue(1).ToString()];
                        // Unknown members are skipped without logging. parentDeptId records which
                        // department the member was listed under, since a member with several
                        // relation rows can appear under several departments.
                        if (person.UserInfo != null) {
                            person.depth = depth;
                            person.companyDepth = getCompanyDepth(companyId);
                            person.parentDeptId = deptId;
                            data.Add(person);
                        }


                    } else {
                        OrgaDepartmentViewModel dept = new OrgaDepartmentViewModel();
                        dept.DepartmentName = reader.GetValue(2).ToString();
                        dept.DeptId = reader.GetValue(0).ToString();
                        dept.DeptEmail = reader.GetValue(3).ToString();

                        // Sub-departments take companyId from the caller, not from the row, so a
                        // whole subtree carries the company of its top-level row.
                        dept.CompanyId = companyId;

                        dept.depth = depth;
                        dept.companyDepth = getCompanyDepth(dept.CompanyId);
                        if (CheckSessionDepts(sessionDepts, dept.DeptId)) {
                            dept.IsExpanded = true;
                        }
                        // Each level passes the sub-department's own child_dept_sortFlag from
                        // column 8, so the member sort column can change from one level to the
                        // next.
                        SelectSubOrganization(dept.DeptId, depth + 1, reader.GetValue(8).ToString(), dept.Children, sessionDepts, companyId);

                        // ChildCount counts direct children, both members and sub-departments, not
                        // the whole subtree.
                        dept.ChildCount = dept.Children.Count.ToString();

                        data.Add(dept);
                    }
                }
            }
        }

        /// <summary>
        /// Inserts every item into TABLE_FAVORITE_USER in one transaction without clearing the
        /// table first; DeleteFavorite() empties it when a full replace is needed. An exception on
        /// any row leaves the loop with the transaction uncommitted, so no item from this call is
        /// kept. Returns the last insert's affected-row count, or 0 for an empty list.
        /// </summary>
        public int InsertFavoriteUsers(List<FavoriteUserData> data) {
            Logger.writeDebug("OrganizationSqliteData/InsertFavoriteUsers data.count=" + data.Count);

            int result = 0;
            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {
                SQLiteCommand command = mConnection.CreateCommand();

                string sql;

                sql = "INSERT INTO " + TABLE_FAVORITE_USER + "(id, name, email, position,  thumbnail, companyid) " +
                      "VALUES( ?, ?, ?, ?, ?, ? )";
                command.CommandText = sql;

                SQLiteParameter pId = command.CreateParameter();
                SQLiteParameter pName = command.CreateParameter();
                SQLiteParameter pEmail = command.CreateParameter();
                SQLiteParameter pPosition = command.CreateParameter();
                SQLiteParameter pThumbnail = command.CreateParameter();
                SQLiteParameter pCompanyId = command.CreateParameter();

                command.Parameters.Add(pId);
                command.Parameters.Add(pName);
                command.Parameters.Add(pEmail);
                command.Parameters.Add(pPosition);
                command.Parameters.Add(pThumbnail);
                command.Parameters.Add(pCompanyId);

                int insertCount = 0;


                // Values are bound in the INSERT column order: id, name, email, position,
                // thumbnail, companyid.
                foreach (var item in data) {
                    pId.Value = item.id;
                    pName.Value = item.name;
                    pEmail.Value = item.email;
                    pPosition.Value = item.position;
                    pThumbnail.Value = item.thumbnail;
                    pCompanyId.Value = item.companyId;

                    result = command.ExecuteNonQuery();

                    insertCount++;

                }

                transaction.Commit();

                Logger.writeDebug("OrganizationSqliteData/InsertFavoriteUsers insertCount=" + insertCount);
            }
            return result;
        }

        /// <summary>
        /// Removes every favorite in one transaction and returns the number of rows deleted; the
        /// overload taking a userId removes a single one.
        /// </summary>
        public int DeleteFavorite() {

            Logger.writeDebug("LoginWorker/favorite :: db sync :: request :: INSERT_FAVORITE ::  DeleteFavorite()");

            SQLiteCommand command = mConnection.CreateCommand();
            Logger.writeDebug("LoginWorker/favorite :: db sync :: request :: INSERT_FAVORITE ::  DeleteFavorite() :: CreateCommand");
            var query = "DELETE FROM " + TABLE_FAVORITE_USER;

            Logger.writeDebug("OrganizationSqliteData/DeleteFavorite query=" + query);

            int result;
            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {
                command.CommandText = query;
                result = command.ExecuteNonQuery();
                transaction.Commit();

                Logger.writeDebug("OrganizationSqliteData/DeleteFavorite result=" + result);
            }

            return result;
        }

        /// <summary>
        /// Builds the favorites tree. With exactly one valid company, the current user's company
        /// favorites are listed flat at depth 0. Otherwise one company node is built for each
        /// distinct company that has favorites and a department row with isCompany = 1, named after
        /// that row. A node is added only when at least one of its favorites resolves in
        /// UsersInfoMap, and its favorites then sit at depth 1.
        /// </summary>
        public OrganizationModel SelectFavorite() {
            
            SQLiteCommand command = mConnection.CreateCommand();

            int count = 0;

            OrganizationModel result = new OrganizationModel();

            if (ApplicationCommonData.data.GroupCompany.GetValidCompaniesCount() == 1) {
                // GetValidCompaniesCount decides the flat layout here, while SelectOrganization
                // and MakeSiteRootOrg check GetAllCompaniesCount.
                SelectCompanyFavorite(result.Children, ApplicationCommonData.data.GroupCompany.GetUserInCompanyInfo(ApplicationCommonData.data.My.UserId).CompanyId, false);
                return result;
            }

            // A favorite whose company has no isCompany = 1 department row, as written by
            // InsertCompanyDept, is dropped by the WHERE clause even though the join is a left
            // join.
            string query = "SELECT DISTINCT f.companyid,  d.name  FROM favorite_user as f LEFT JOIN department as d  ON f.companyid  = d.companyid  WHERE d.isCompany=1";
            command.CommandText = query;

            using (SQLiteDataReader reader = command.ExecuteReader()) {
                while (reader.Read()) {
                    // One node per distinct company id; only DeptId and DepartmentName are set,
                    // and company.CompanyId stays unset.
                    OrgCompanyViewModel company = new OrgCompanyViewModel();

                    company.DeptId = reader.GetValue(0).ToString();
                    company.DepartmentName = reader.GetValue(1).ToString();
                    company.depth = 0;
                    // company.DeptId holds the company id from column 0, which
                    // SelectCompanyFavorite uses as its filter; count includes companies whose
                    // node was not added.
                    if(SelectCompanyFavorite(company.Children, company.DeptId, true) > 0) {
                        result.Children.Add(company);
                    }

                    count++;
                }
            }

            Logger.writeDebug("OrganizationSqliteData/SelectFavorite complete result=" + count);

            return result;
        }

        /// <summary>
        /// Adds one favorite node for each favorite of companyid whose id resolves in UsersInfoMap
        /// and returns how many were added. FavoriteFlag is set to On on the model taken from the
        /// map. Ids missing from the map are logged at info level and not counted.
        /// </summary>
        private int SelectCompanyFavorite(CompositeCollection collection, String companyid, Boolean isMultiCompany) {
            SQLiteCommand command = mConnection.CreateCommand();

            int count = 0;

            // Ordering uses the name column of the favorite table itself, which was copied in when
            // the favorite was stored.
            string query = "SELECT id FROM " + TABLE_FAVORITE_USER + " WHERE companyid=@companyId ORDER BY name";

            Logger.writeDebug("OrganizationSqliteData/SelectCompanyFavorite query=" + query);
            command.CommandText = query;
            command.Parameters.AddWithValue("@companyId", companyid);

            using (SQLiteDataReader reader = command.ExecuteReader()) {
                while (reader.Read()) {
                    OrgaFavViewModel fav = new OrgaFavViewModel();

                    UserInfoModel userInfoModel = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[reader.GetValue(0).ToString()];

                    if (userInfoModel != null) {
                        // isMultiCompany puts favorites one level below their company node; in the
                        // flat single-company list they sit at depth 0.
                        fav.depth = isMultiCompany ? 1 : 0;
                        userInfoModel.FavoriteFlag = FavoriteStatusType.On;
                        fav.UserInfo = userInfoModel;
                        collection.Add(fav);
                        count++;
                    }
                    else {
                        Logger.writeInfo("OrganizationSqliteData/SelectCompanyFavorite NotExist UserInfoMap " + reader.GetValue(0).ToString());
                    }
                }
            }
            Logger.writeDebug("OrganizationSqliteData/SelectCompanyFavorite complete result=" + count);
            return count;
            
        }
        /// <summary>
        /// Searches the members of one company and returns at most 100, with totalCount holding the
        /// full match count from the count query.
        /// </summary>
        public OrganizationModel SearchOrganizationByCompany(string searchText, string companyId) {
            // remove  - , + , blank
            searchText = searchText.Replace("-", "").Replace("+", "").Replace(" ", "");

            // A member matches when its searchName, email or position contains the text, or when
            // its mobileNo or directTel does after stripping. status != 'stop' also drops members
            // whose status is NULL, because that comparison is not true in SQL. The union adds
            // members of departments whose searchName contains the text and members whose relation
            // duty_name contains it. That branch has no status filter, so a stopped member can
            // still come back through it.
            var query = "SELECT DISTINCT * FROM (" +
                        "   SELECT * FROM (SELECT mem_id FROM " + TABLE_MEMBER + " WHERE companyId=@companyId AND status != 'stop' AND (" +
                        "searchName LIKE '%' || @searchText || '%' OR email LIKE '%' || @searchText || '%' OR position LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(mobileNo,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(directTel,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%') " +
                        ") " +
                        "  UNION " +
                        "  SELECT * FROM (SELECT child_member_id FROM " + TABLE_RELATION + " WHERE parent_id IN (SELECT id FROM " + TABLE_DEPARTMENT + " WHERE companyId=@companyId AND searchName LIKE '%' || @searchText || '%') OR (companyid=@companyId AND duty_name LIKE '%' || @searchText || '%')) " +
                        ") LIMIT 100";

            // The count query wraps the same union without LIMIT, so totalCount can exceed the 100
            // rows returned.
            var countQuery = "SELECT COUNT(*) FROM (" +
                        "SELECT DISTINCT * FROM (" +
                        "   SELECT * FROM (SELECT mem_id FROM " + TABLE_MEMBER + " WHERE companyId=@companyId AND status != 'stop' AND (" +
                        " searchName LIKE '%' || @searchText || '%' OR email LIKE '%' || @searchText || '%' OR position LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(mobileNo,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(directTel,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%') " +
                        ") " +
                        "  UNION " +
                        "  SELECT * FROM (SELECT child_member_id FROM " + TABLE_RELATION + " WHERE parent_id IN (SELECT id FROM " + TABLE_DEPARTMENT + " WHERE companyId=@companyId AND searchName LIKE '%' || @searchText || '%') OR (companyid=@companyId AND duty_name LIKE '%' || @searchText || '%')) " +
                        "))";

            // Passing companyId makes SearchOrganizationQueryExcute bind @companyId on both
            // commands.
            OrganizationModel result = SearchOrganizationQueryExcute(query, countQuery, searchText, companyId);
            int count = result.Children.Count;

            Logger.writeDebug("OrganizationSqliteData/SearchOrganizationByCompany complete result=" + count);

            return result;
        }
        public OrganizationModel SearchOrganization(string searchText) {
            // remove  - , + , blank
            searchText = searchText.Replace("-", "").Replace("+", "").Replace(" ", "");
            var query = "SELECT DISTINCT * FROM (" +
                        "   SELECT * FROM (SELECT mem_id FROM " + TABLE_MEMBER + " WHERE status != 'stop' AND (" +
                        "searchName LIKE '%' || @searchText || '%' OR email LIKE '%' || @searchText || '%' OR position LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(mobileNo,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(directTel,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%')) " +
                        "  UNION " +
                        "  SELECT * FROM (SELECT child_member_id FROM " + TABLE_RELATION + " WHERE parent_id IN (SELECT id FROM " + TABLE_DEPARTMENT + " WHERE searchName LIKE '%' || @searchText || '%') OR duty_name LIKE '%' || @searchText || '%') " +
                        ") LIMIT 100";

            var countQuery = "SELECT COUNT(*) FROM (" +
                        "SELECT DISTINCT * FROM (" +
                        "   SELECT * FROM (SELECT mem_id FROM " + TABLE_MEMBER + " WHERE status != 'stop' AND (" +
                        "searchName LIKE '%' || @searchText || '%' OR email LIKE '%' || @searchText || '%' OR position LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(mobileNo,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(directTel,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%')) " +
                        "  UNION " +
                        "  SELECT * FROM (SELECT child_member_id FROM " + TABLE_RELATION + " WHERE parent_id IN (SELECT id FROM " + TABLE_DEPARTMENT + " WHERE searchName LIKE '%' || @searchText || '%') OR duty_name LIKE '%' || @searchText || '%') " +
                        "))";

            OrganizationModel result = SearchOrganizationQueryExcute(query, countQuery, searchText, null);
            int count = result.Children.Count;

            Logger.writeDebug("OrganizationSqliteData/SearchOrganization complete result=" + count);

            return result;
        }

        /// <summary>
        /// Member-only search: there is no department or duty branch, but grade is searched along
        /// with searchName, email, position and the two phone columns. Results are capped at 100,
        /// and totalCount holds the full count.
        /// </summary>
        public OrganizationModel SearchOrganizationExcludeGroup(string searchText) {
            // remove  - , + , blank
            searchText = searchText.Replace("-", "").Replace("+", "").Replace(" ", "");
            var query = "SELECT DISTINCT * FROM (" +
                        "   SELECT * FROM (SELECT mem_id FROM " + TABLE_MEMBER + " WHERE status != 'stop' AND (" +
                        "searchName LIKE '%' || @searchText || '%' OR email LIKE '%' || @searchText || '%' OR position LIKE '%' || @searchText || '%'" +
                        " OR grade LIKE '%' || @searchText || '%' OR replace(replace(replace(replace(mobileNo,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(directTel,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%')) " +
                        ") LIMIT 100;";

            var countQuery = "SELECT COUNT(*) FROM (SELECT  DISTINCT * FROM (" +
                        "   SELECT * FROM (SELECT mem_id FROM " + TABLE_MEMBER + " WHERE status != 'stop' AND (" +
                        "searchName LIKE '%' || @searchText || '%' OR email LIKE '%' || @searchText || '%' OR position LIKE '%' || @searchText || '%'" +
                        " OR grade LIKE '%' || @searchText || '%' OR replace(replace(replace(replace(mobileNo,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(directTel,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%')) " +
                        "))";

            OrganizationModel result = SearchOrganizationQueryExcute(query, countQuery, searchText, null);
            int count = result.Children.Count;

            Logger.writeDebug("OrganizationSqliteData/SearchOrganization complete result=" + count);

            return result;
        }

        /// <summary>
        /// Same member-only search as SearchOrganizationExcludeGroup, restricted to companyId on
        /// both the list and the count query.
        /// </summary>
        public OrganizationModel SearchOrganizationExcludeGroupByCompany(string searchText, string companyId) {
            // remove  - , + , blank
            searchText = searchText.Replace("-", "").Replace("+", "").Replace(" ", "");
            var query = "SELECT DISTINCT * FROM (" +
                    "   SELECT * FROM (SELECT mem_id FROM " +
                    TABLE_MEMBER + " WHERE companyId=@companyId AND status != 'stop' AND (" +
                    " searchName LIKE '%' || @searchText || '%'" +
                    " OR email LIKE '%' || @searchText || '%'" +
                    " OR position LIKE '%' || @searchText || '%'" +
                    " OR grade LIKE '%' || @searchText || '%'" +
                    " OR replace(replace(replace(replace(mobileNo,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%' " +
                    " OR replace(replace(replace(replace(directTel,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%') " +
                    ") ) LIMIT 100;";

            var countQuery = "SELECT COUNT(*) FROM (" +
                    "SELECT  DISTINCT * FROM (" +
                    "   SELECT * FROM (" +
                    "SELECT mem_id FROM " + TABLE_MEMBER + 
                    " WHERE companyId=@companyId" + 
                    " AND status != 'stop' AND ("+
                    " searchName LIKE '%' || @searchText || '%' OR email LIKE '%' || @searchText || '%' OR position LIKE '%' || @searchText || '%'" +
                    " OR grade LIKE '%' || @searchText || '%' OR replace(replace(replace(replace(mobileNo,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%'" +
                    " OR replace(replace(replace(replace(directTel,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%') " +
                    ") " +
                    "))";


            OrganizationModel result = SearchOrganizationQueryExcute(query, countQuery, searchText, companyId);
            int count = result.Children.Count;

            Logger.writeDebug("OrganizationSqliteData/SearchOrganizationExcludeGroupByCompanyId complete result=" + count);

            return result;
        }


        /// <summary>
        /// Lists, ordered by name, every member with at least one relation row whose company has a
        /// department row with isCompany = 1 and useOrg = 1, one GroupViewModel per row. A member
        /// appears once for each matching company department row.
        /// </summary>
        public List<GroupViewModel> GetGroupViewModel() {
            SQLiteCommand command = mConnection.CreateCommand();

            int count = 0;
            var companyid = ApplicationCommonData.data.CurruntCompany.CompanyId;

            // The inner select keeps members that appear as child_member_id in at least one
            // relation row. The join then requires a department row of the same company marked
            // isCompany = 1 and useOrg = 1, which InsertCompanyDept writes from UserUseOrg.
            string query = "SELECT m.mem_id FROM (" +
                           "   SELECT * FROM member u WHERE " +
                           "   (SELECT COUNT(*) FROM relation r WHERE r.[child_member_id]= u.mem_id) > 0 " +
                           ") as m LEFT JOIN department as d " +
                           " ON m.companyId = d.companyId WHERE d.isCompany=1 AND useOrg=1 ORDER BY m.name";

            Logger.writeDebug("OrganizationSqliteData/GetGroupViewModel query=" + query);
            command.CommandText = query;

            var groupViewModelList = new List<GroupViewModel>();

            using (SQLiteDataReader reader = command.ExecuteReader()) {
                while (reader.Read()) {
                    var groupViewModel = new GroupViewModel();
                    // UserInfo is taken from UsersInfoMap and is null for an id not loaded there;
                    // the entry is still added.
                    var userInfoModel = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[reader.GetValue(0).ToString()];

                    groupViewModel.UserInfo = userInfoModel;

                    groupViewModelList.Add(groupViewModel);
                    count++;
                }
            }

            Logger.writeDebug("OrganizationSqliteData/GetGroupViewModel complete result=" + count);

            return groupViewModelList;
        }

        /// <summary>
        /// Like SearchOrganization, but grade is searched too, there is no duty_name branch and no
        /// LIMIT; the result is a flat GroupViewModel list. The same stripping of -, + and spaces
        /// applies.
        /// </summary>
        public List<GroupViewModel> SearchGroupViewModel(string searchText) {
            // remove  - , + , blank
            searchText = searchText.Replace("-", "").Replace("+", "").Replace(" ", "");
            var query = "SELECT DISTINCT * FROM (" +
                        "   SELECT * FROM (SELECT mem_id FROM " + TABLE_MEMBER + " WHERE status != 'stop' AND (" +
                        "searchName LIKE '%' || @searchText || '%' OR email LIKE '%' || @searchText || '%' OR position LIKE '%' || @searchText || '%'" +
                        " OR grade LIKE '%' || @searchText || '%' OR replace(replace(replace(replace(mobileNo,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%'" +
                        " OR replace(replace(replace(replace(directTel,'-',''), '+' , ''), '.', ''), ' ','') LIKE '%' || @searchText || '%')) " +
                        "  UNION " +
                        "  SELECT * FROM (SELECT child_member_id FROM " + TABLE_RELATION + " WHERE parent_id IN (SELECT id FROM " + TABLE_DEPARTMENT + " WHERE searchName LIKE '%' || @searchText || '%')) " +
                        ")";

            List<GroupViewModel> list = SearchGroupViewModelQueryExcute(query, searchText);
            int count = list.Count;

            Logger.writeDebug("OrganizationSqliteData/SearchGroupViewModel complete result=" + count);
            return list;
        }

        /// <summary>
        /// Searches only searchName, email, position and grade. The text is not stripped of -, + or
        /// spaces, phone columns are not searched, and there is no LIMIT.
        /// </summary>
        public List<GroupViewModel> SearchGroupViewModelExcludeGroup(string searchText) {
            var query = "SELECT DISTINCT * FROM (" +
                        "   SELECT * FROM (SELECT mem_id FROM " + TABLE_MEMBER + " WHERE status != 'stop' AND (" +
                        "searchName LIKE '%' || @searchText || '%' OR email LIKE '%' || @searchText || '%' OR position LIKE '%' || @searchText || '%'" +
                        " OR grade LIKE '%' || @searchText || '%')) " +
                        ")";

            var list = SearchGroupViewModelQueryExcute(query, searchText);

            int count = list.Count;

            Logger.writeDebug("OrganizationSqliteData/SearchGroupViewModel complete result=" + count);
            return list;
        }

        private OrganizationModel SearchOrganizationQueryExcute(string selectQuery, string countQuery, string searchText, string companyId) {
            Logger.writeDebug("OrganizationSqliteData/SearchOrganization selectQuery="+selectQuery);
            Logger.writeDebug("countQuery=" + countQuery);
            SQLiteCommand selectCommand = mConnection.CreateCommand();
            selectCommand.CommandText = selectQuery;
            // Both commands need @searchText, so the same value is bound to each.
            selectCommand.Parameters.AddWithValue("@searchText", searchText);

            SQLiteCommand countCommand = mConnection.CreateCommand();
            countCommand.CommandText = countQuery;
            countCommand.Parameters.AddWithValue("@searchText", searchText);

            if (companyId != null) {
                selectCommand.Parameters.AddWithValue("@companyId", companyId);
                countCommand.Parameters.AddWithValue("@companyId", companyId);
            }

            OrganizationModel result = new OrganizationModel();

            using (SQLiteDataReader reader = countCommand.ExecuteReader()) {
                if (reader.Read()) {
                    // totalCount stays unset only if the count query returns no row. COUNT(*)
                    // yields one row, so with the LIMIT 100 queries totalCount can read "250"
                    // while Children holds at most 100 entries.
                    result.totalCount = reader.GetValue(0).ToString();
                }
            }
            using (SQLiteDataReader reader = selectCommand.ExecuteReader()) {
                while (reader.Read())
                {
                    // Empty or NULL ids are skipped (DBNull gives ""). These come from relation
                    // rows with no child_member_id that the department branch of the union picks
                    // up.
                    if(reader.GetValue(0) != null && !reader.GetValue(0).ToString().Equals("")) {
                        SearchOrgaPersonViewModel person = new SearchOrgaPersonViewModel();

                        UserInfoModel userInfoModel = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[reader.GetValue(0).ToString()];
                        person.UserInfo = userInfoModel;

                        result.Children.Add(person);

                    }
                }
            }

            return result;
        }


        private List<GroupViewModel> SearchGroupViewModelQueryExcute(string query, string searchText) {
            Logger.writeDebug("OrganizationSqliteData/SearchGroupViewModel query=" + query);
            SQLiteCommand command = mConnection.CreateCommand();
            command.CommandText = query;
            command.Parameters.AddWithValue("@searchText", searchText);

            var list = new List<GroupViewModel>();
            using (SQLiteDataReader reader = command.ExecuteReader()) {
                while (reader.Read())
                {
                    if(reader.GetValue(0) != null && !reader.GetValue(0).ToString().Equals("") ) {
                        var memberViewModel = new GroupViewModel();

                        UserInfoModel userInfoModel = (UserInfoModel)UsersInfoMap.Instance().usersInfoMap[reader.GetValue(0).ToString()];
                        memberViewModel.UserInfo = userInfoModel;
                        list.Add(memberViewModel);
                    }

                }
            }

            return list;
        }

        /// <summary>
        /// Deletes every relation row of the given companies with one statement in one transaction
        /// and returns the number of rows removed.
        /// </summary>
        public int ClearRelationTables(List<string> companyIds) {
            int result = 0;

            // Builds one named placeholder per id: ["10", "20"] gives "@companyId0, @companyId1",
            // which the loop below binds. Aggregate throws InvalidOperationException on an empty
            // list, so no ids means the method fails before reaching the database.
            string companyIdString = companyIds.Select((companyId, index) => "@companyId" + index).Aggregate((a, b) => a + ", " + b);

            SQLiteCommand cmdDeleteRelation = mConnection.CreateCommand();
            cmdDeleteRelation.CommandText = "DELETE FROM " + TABLE_RELATION + " WHERE companyid in (" + companyIdString + ")";
            for (int i = 0; i < companyIds.Count; i++) {
                cmdDeleteRelation.Parameters.AddWithValue("@companyId" + i, companyIds[i]);
            }

            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {
                result = cmdDeleteRelation.ExecuteNonQuery();

                transaction.Commit();

                Logger.writeDebug("OrganizationSqliteData/ClearRelationTables result=" + result);
            }

            return result;
        }

        // MetaData 저장 했던것 모두 Clear
        public int DeleteAllTables() {
            // Empties the favorite, department, member, relation and domain-code tables in one
            // transaction. The return value is only the deleted-row count of the last statement,
            // the domain codes, not a total.
            SQLiteCommand cmdDeleteFavoriteUser = mConnection.CreateCommand();
            SQLiteCommand cmdDeleteDept = mConnection.CreateCommand();
            SQLiteCommand cmdDeleteMemeber = mConnection.CreateCommand();
            SQLiteCommand cmdDeleteRelation = mConnection.CreateCommand();
            SQLiteCommand cmdDeleteDomainCodes = mConnection.CreateCommand();

            cmdDeleteFavoriteUser.CommandText = "DELETE FROM " + TABLE_FAVORITE_USER;
            cmdDeleteDept.CommandText = "DELETE FROM " + TABLE_DEPARTMENT;
            cmdDeleteMemeber.CommandText = "DELETE FROM " + TABLE_MEMBER;
            cmdDeleteRelation.CommandText = "DELETE FROM " + TABLE_RELATION;
            cmdDeleteDomainCodes.CommandText = "DELETE FROM " + TABLE_DOMAIN_CODES;

            int result = 0;

            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {
                result = cmdDeleteFavoriteUser.ExecuteNonQuery();
                result = cmdDeleteDept.ExecuteNonQuery();
                result = cmdDeleteMemeber.ExecuteNonQuery();
                result = cmdDeleteRelation.ExecuteNonQuery();
                result = cmdDeleteDomainCodes.ExecuteNonQuery();

                transaction.Commit();

                Logger.writeDebug("OrganizationSqliteData/DeleteAllTables result=" + result);
            }

            return result;
        }

        /// <summary>
        /// Adds a company node above a company's organization. GetCompanyParentID gives the
        /// company's root parent id, and a department row with that id, isCompany = 1 and the name
        /// companyName is inserted. That department is then linked under parent -1 by
        /// InsertCompanyRelation when four conditions hold: the company uses the organization view,
        /// the insert succeeded, the id is not empty, and either the site-name policy is on or the
        /// group has several companies. Returns the relation insert's result in that case,
        /// otherwise the department insert's result.
        /// </summary>
        public int MakeSiteRootOrg(string companyId, string companyName) {
           
            string companyParentId = GetCompanyParentID(companyId);

           

            // The parent id becomes the new department's id, so the company's existing root
            // members and departments, whose parent_id is that id, now hang under a department
            // row.
            var result = InsertCompanyDept(companyName, companyParentId, companyId);

            bool isUseOrg = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(companyId).UserUseOrg;
            bool multiCompany = ApplicationCommonData.data.GroupCompany.GetAllCompaniesCount() > 1;
            bool SiteNameConfig = ApplicationCommonData.data.functionPolicy.UseSiteNameConfig;

            // Example: a single-company group with UseSiteNameConfig off gets the department row
            // but no -1 relation row. An InsertCompanyDept failure returns -1, which fails result
            // > 0 and skips the link.
            if (isUseOrg && result > 0 && StringUtil.isNotEmpty(companyParentId)){
                if (SiteNameConfig || multiCompany) {
                    Logger.writeInfo("OrganizationSqliteData/MakeSiteRootOrg Insert Company Relation");
                    result = InsertCompanyRelation(companyParentId, companyId);
                }
            }
            
            return result;
        }

        /// <summary>
        /// Returns the smallest parent_id among the company's relation rows, as a string. With one
        /// company and the site-name policy off, rows flagged isCompany = 1 are excluded, so a -1
        /// company link is not chosen. MIN over no rows still yields one NULL row, which becomes
        /// "".
        /// </summary>
        public string GetCompanyParentID(string companyId) {
            SQLiteCommand command = mConnection.CreateCommand();

            string result = string.Empty;
            string query = "SELECT MIN(parent_id) FROM " + TABLE_RELATION + " WHERE companyId=@companyId";
            if (ApplicationCommonData.data.GroupCompany.GetAllCompaniesCount() == 1 && !ApplicationCommonData.data.functionPolicy.UseSiteNameConfig) {
                query = "SELECT MIN(parent_id) FROM " + TABLE_RELATION + " WHERE companyId=@companyId AND isCompany=0";
            }
            
            Logger.writeDebug("OrganizationSqliteData/GetCompanyParentID query=" + query);
            command.CommandText = query;
            command.Parameters.AddWithValue("@companyId", companyId);

            using (SQLiteDataReader reader = command.ExecuteReader()) {
                if (reader.Read()) {
                    result = reader.GetValue(0).ToString();
                }
            }
            Logger.writeDebug("OrganizationSqliteData/GetCompanyParentID complete result=" + result);

            return result;
        }

        /// <summary>
        /// Picks the department id that a tree opens at. Without the unfold policy, it returns the
        /// company's smallest parent_id, using the same rule as GetCompanyParentID. With the unfold
        /// policy, the current user's RepDeptId is returned when it is set. Otherwise it returns
        /// the id of a department whose relation rows list userId as a child member, or "" when
        /// there is none.
        /// </summary>
        public string GetOrgDefaultDeptId(string userId, string companyId) {
            string query = string.Empty;
            string queryValue = string.Empty;

            if (!ApplicationCommonData.data.functionPolicy.UseOrgUnfoldConfig) {
                query = "SELECT MIN(parent_id) FROM " + TABLE_RELATION + " WHERE companyId=@queryValue";
                queryValue = companyId;
                if (ApplicationCommonData.data.GroupCompany.GetAllCompaniesCount() == 1 && !ApplicationCommonData.data.functionPolicy.UseSiteNameConfig) {
                    query += " AND isCompany=0";
                }
            } else {
                if (StringUtil.isNotEmpty(ApplicationCommonData.data.My.RepDeptId)) {
                    return ApplicationCommonData.data.My.RepDeptId;
                }
                // If the user is linked under several departments, the first row read decides the
                // result; the query has no ORDER BY.
                query = "SELECT id FROM department LEFT JOIN relation ON department.id = relation.parent_id WHERE child_member_id =@queryValue";
                queryValue = userId;
            }

            Logger.writeDebug("OrganizationSqliteData/GetOrgDefaultDeptId query=" + query);
            SQLiteCommand command = mConnection.CreateCommand();

            string result = string.Empty;
            
            command.CommandText = query;
            // Both query forms use the name @queryValue, bound to companyId or userId depending on
            // the branch taken above.
            command.Parameters.AddWithValue("@queryValue", queryValue);

            using (SQLiteDataReader reader = command.ExecuteReader()) {
                if (reader.Read()) {
                    result = reader.GetValue(0).ToString();
                }
            }
            Logger.writeDebug("OrganizationSqliteData/GetOrgDefaultDeptId complete result=" + result);

            return result;
        }

        /// <summary>
        /// Always deletes the company rows (isCompany = 1) from department and relation. For every
        /// company in removeRevisions it also deletes all of that company's department, relation
        /// and member rows. Each table is cleared in its own transaction, so a failure on a later
        /// table leaves earlier deletions committed. Returns the deleted-row count of the last
        /// statement run: member when the list is non-empty, relation otherwise.
        /// </summary>
        public int DeleteExistOrgCompanyData(List<CompanyConfigInfo> removeRevisions) {
            SQLiteCommand command = mConnection.CreateCommand();

            int result;
            
            // With an empty list only these two company-row deletes run, and members are kept.
            string sqlForDepartment = "DELETE FROM " + TABLE_DEPARTMENT + " WHERE isCompany=1";
            string sqlForRelation = "DELETE FROM " + TABLE_RELATION + " WHERE isCompany=1";
            string sqlForMember = null;

            if (removeRevisions.Count > 0) {
                int idx = 0;
                // Example with two companies: the filter becomes "companyId IN (@companyId0,
                // @companyId1 )" and the department delete reads "... WHERE isCompany=1 OR
                // companyId IN (...)". The parameters are added once to the shared command and
                // serve all three statements.
                string whereCompanyids = "companyId IN (";
                foreach (var company in removeRevisions) {
                    if(idx == 0) {
                        whereCompanyids += "@companyId" + idx;
                    }else {
                        whereCompanyids += ", @companyId" + idx;
                    }
                    command.Parameters.AddWithValue("@companyId" + idx, company.CompanyId);
                    idx++;
                }
                whereCompanyids += " )";

                sqlForDepartment = sqlForDepartment + " OR " + whereCompanyids;
                sqlForRelation = sqlForRelation + " OR " + whereCompanyids;
                sqlForMember = "DELETE FROM " + TABLE_MEMBER + " WHERE " + whereCompanyids;

            }
            Logger.writeDebug("OrganizationSqliteData/DeleteExistOrgCompanyData ");


            // One command object and its parameters are reused for every statement; only
            // CommandText changes between them.
            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {
                command.CommandText = sqlForDepartment;
                result = command.ExecuteNonQuery();
                transaction.Commit();
                Logger.writeDebug("OrganizationSqliteData/DeleteExistOrgCompanyData Department result=" + result);
            }
            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {
                command.CommandText = sqlForRelation;
                result = command.ExecuteNonQuery();
                transaction.Commit();

                Logger.writeDebug("OrganizationSqliteData/DeleteExistOrgCompanyData Relations result=" + result);
            }
            if (sqlForMember != null) {
                using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {
                    command.CommandText = sqlForMember;
                    result = command.ExecuteNonQuery();

                    transaction.Commit();
                    Logger.writeDebug("OrganizationSqliteData/DeleteExistOrgCompanyData Member result=" + result);
                }
            }

            return result;
        }

        /// <summary>
        /// Inserts one department row marked isCompany = 1, with id deptId and useOrg 1 or 0 from
        /// the company's UserUseOrg. A SQLiteException is logged and turns the result into -1, and
        /// the transaction is then disposed without Commit. Otherwise the affected-row count is
        /// returned.
        /// </summary>
        private int InsertCompanyDept(string companyName, string deptId, string companyid) {
            Logger.writeDebug("OrganizationSqliteData/InsertCompanyDept companyName="+companyName + ", deptId=" + deptId);
            int result = 0;

            using(SQLiteTransaction transaction = mConnection.BeginTransaction()) {
                SQLiteCommand command = mConnection.CreateCommand();

                // isCompany is the literal 1 in the SQL, so only id, name, companyid and useOrg
                // are bound, in that order.
                string query = "INSERT INTO " + TABLE_DEPARTMENT + " (id, name, isCompany, companyid, useOrg) VALUES (?,?,1,?,?);";

                try {
                    command.CommandText = query;
                    SQLiteParameter pDept_id = command.CreateParameter();
                    SQLiteParameter pName = command.CreateParameter();
                    SQLiteParameter pcompanyid = command.CreateParameter();
                    SQLiteParameter pUseOrg = command.CreateParameter();

                    command.Parameters.Add(pDept_id);
                    command.Parameters.Add(pName);
                    command.Parameters.Add(pcompanyid);
                    command.Parameters.Add(pUseOrg);

                    pDept_id.Value = deptId;
                    pName.Value = companyName;
                    pcompanyid.Value = companyid;
                    pUseOrg.Value = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(companyid).UserUseOrg ? 1 : 0;

                    result = command.ExecuteNonQuery();
                    transaction.Commit();

                }catch(SQLiteException e) {
                    Logger.writeDebug("OrganizationSqliteData/InsertCompanyDept SQLiteException "+ e.Message);
                    result = -1;
                }
                Logger.writeDebug("OrganizationSqliteData/InsertCompanyDept complete result=" + result);
            }

            return result;
        }

        /// <summary>
        /// Links the company department under parent_id -1 with isCompany = 1, taking the sort
        /// order from GroupCompany and the sort flag from the company config. That makes -1 the
        /// smallest parent_id, unless a smaller one exists, and so the root for SelectOrganization.
        /// Only SQLiteException becomes -1; a non-numeric companyId makes int.Parse throw
        /// FormatException out of this method.
        /// </summary>
        private int InsertCompanyRelation(string deptId, string companyId) {
            Logger.writeDebug("OrganizationSqliteData/InsertCompanyRelation deptId=" + deptId);
            int result = 0;

            using (SQLiteTransaction transaction = mConnection.BeginTransaction()) {

                SQLiteCommand command = mConnection.CreateCommand();

                // parent_id is the literal -1. The four ? marks take the company department id,
                // company id, sort order and sort flag, in that order.
                string query = "INSERT INTO " + TABLE_RELATION + " (parent_id, child_depts_id, companyId, isCompany, child_dept_sort, child_dept_sortFlag)"+
                               " VALUES ( -1, ?, ?, 1, ?, ?);";

                try {
                    command.CommandText = query;
                    SQLiteParameter pDept_id = command.CreateParameter();
                    SQLiteParameter pcompanyid = command.CreateParameter();
                    SQLiteParameter psortOrder = command.CreateParameter();
                    SQLiteParameter psortFlag = command.CreateParameter();

                    command.Parameters.Add(pDept_id);
                    command.Parameters.Add(pcompanyid);
                    command.Parameters.Add(psortOrder);
                    command.Parameters.Add(psortFlag);

                    pDept_id.Value = deptId;
                    // companyId is bound as an int here, while the other methods bind company ids
                    // as the strings they receive.
                    pcompanyid.Value = int.Parse(companyId);
                    psortOrder.Value = ApplicationCommonData.data.GroupCompany.GetCompanyInfo(companyId).sortOrder;
                    psortFlag.Value = ApplicationConfigData.GetConfig().GetCompanyConfig(companyId).SortFlag;

                    result = command.ExecuteNonQuery();
                    transaction.Commit();
                }
                catch (SQLiteException e) {
                    Logger.writeDebug("OrganizationSqliteData/InsertCompanyRelation SQLiteException " + e.Message);
                    result = -1;
                }
                Logger.writeDebug("OrganizationSqliteData/InsertCompanyRelation complete result=" + result);
            }

            return result;
        }


        /// <summary>
        /// Returns the companyId of the member row with this mem_id, or "" when there is none.
        /// </summary>
        public string GetMemberFromCompany(string userId) {
            Logger.writeDebug("OrganizationSqliteData/GetMemberFromCompany userId=" + userId);
            SQLiteCommand command = mConnection.CreateCommand();
            
            string result = string.Empty;
            string query = "SELECT companyId FROM " + TABLE_MEMBER + " WHERE mem_id=@userId";
            
            Logger.writeDebug("OrganizationSqliteData/GetMemberFromCompany query=" + query);
            command.CommandText = query;
            command.Parameters.AddWithValue("@userId", userId);

            using (SQLiteDataReader reader = command.ExecuteReader()) {
                if (reader.Read()) {
                    result = reader.GetValue(0).ToString();
                }
            }
            Logger.writeDebug("OrganizationSqliteData/GetMemberFromCompany complete result=" + result);

            return result;
        }

        /// <summary>
        /// Copies a member's id, name, email, position, thumbnail and companyid into the favorite
        /// table through InsertFavorite. Returns that insert's affected-row count, or 0 when no
        /// member has this id. The insert runs while the reader on the member row is still open.
        /// </summary>
        public int AddFavorite(string userId) {
            Logger.writeDebug("OrganizationSqliteData/AddFavorite userId=" + userId);
            SQLiteCommand command = mConnection.CreateCommand();

            int result = 0;

            string query = "SELECT mem_id, name, email, position, thumbnail, companyid FROM " + TABLE_MEMBER + " WHERE mem_id=@userId";
            Logger.writeDebug("OrganizationSqliteData/AddFavorite query=" + query);
            command.CommandText = query;
            command.Parameters.AddWithValue("@userId", userId);
            
            using(SQLiteDataReader reader = command.ExecuteReader()) {
                if (reader.Read()) {
                    // This SELECT's column order matches InsertFavorite's argument order: id,
                    // name, email, position, thumbnail, companyid.
                    result = InsertFavorite(reader.GetValue(0).ToString(), reader.GetValue(1).ToString(), reader.GetValue(2).ToString(), reader.GetValue(3).ToString(), reader.GetValue(4).ToString(), reader.GetValue(5).ToString() );
                }
            }
            Logger.writeDebug("OrganizationSqliteData/AddFavorite complete result=" + result);
                       
            return result;
        }

        /// <summary>
        /// Inserts one favorite row, with the parameters added in the same order as the column
        /// list. It runs without an explicit transaction and does not check for an existing row
        /// with this id.
        /// </summary>
        private int InsertFavorite(string id, string name, string email, string position, string thumbnail, string companyid) {
            int result = 0;

            SQLiteCommand command = mConnection.CreateCommand();

            string query = "INSERT INTO " + TABLE_FAVORITE_USER +
                            "(id, name, email, position, thumbnail, companyid ) " +
                            "VALUES(?, ?, ?, ?, ?, ?)";

            command.CommandText = query;

            SQLiteParameter pId = command.CreateParameter();
            SQLiteParameter pname = command.CreateParameter();
            SQLiteParameter pemail = command.CreateParameter();
            SQLiteParameter pposition = command.CreateParameter();
            SQLiteParameter pthumbnail = command.CreateParameter();
            SQLiteParameter pcompanyid = command.CreateParameter();

            command.Parameters.Add(pId);
            command.Parameters.Add(pname);
            command.Parameters.Add(pemail);
            command.Parameters.Add(pposition);
            command.Parameters.Add(pthumbnail);
            command.Parameters.Add(pcompanyid);

            pId.Value = id;
            pname.Value = name;
            pemail.Value = email;
            pposition.Value = position;
            pthumbnail.Value = thumbnail;
            pcompanyid.Value = companyid;

            result = command.ExecuteNonQuery();

            return result;
        }

        /// <summary>
        /// Deletes the favorite rows whose id equals userId and returns how many were removed, 0
        /// when the user was not a favorite.
        /// </summary>
        public int DeleteFavorite(string userId) {
            int result = 0;

            SQLiteCommand command = mConnection.CreateCommand();

            string query = "DELETE FROM " + TABLE_FAVORITE_USER + " WHERE id=? ";

            command.CommandText = query;

            SQLiteParameter puserId = command.CreateParameter();

            puserId.Value = userId;

            command.Parameters.Add(puserId);

            result = command.ExecuteNonQuery();

            return result;
        }

        /// <summary>
        /// Returns the id, code and name of the domain codes of one type and company, ordered by
        /// sortOrder. The list is empty when no such code exists.
        /// </summary>
        public List<DomainCodeViewModel> GetDomainCodes(String codeType, String companyId) {
            string query = "SELECT id, code, name FROM " + TABLE_DOMAIN_CODES + " WHERE codeType=@codeType AND companyid=@companyId ORDER BY sortOrder";
            Logger.writeDebug("OrganizationSqliteData/GetDomainCodes query=" + query);

            SQLiteCommand command = mConnection.CreateCommand();

            command.CommandText = query;
            command.Parameters.AddWithValue("@codeType", codeType);
            command.Parameters.AddWithValue("@companyId", companyId);

            var domainCodeViewModelList = new List<DomainCodeViewModel>();

            using (SQLiteDataReader reader = command.ExecuteReader()) {
                while (reader.Read()) {
                    // Rows with an empty or NULL id are skipped, since DBNull converts to "".
                    if(reader.GetValue(0) != null && !reader.GetValue(0).ToString().Equals("")) {
                        var domainCodeViewModel = new DomainCodeViewModel();
                        domainCodeViewModel.id = reader.GetValue(0).ToString();
                        domainCodeViewModel.code = reader.GetValue(1).ToString();
                        domainCodeViewModel.name = reader.GetValue(2).ToString();
                        domainCodeViewModelList.Add(domainCodeViewModel);
                    }
                }
            }

            return domainCodeViewModelList;
        }
    }
}
