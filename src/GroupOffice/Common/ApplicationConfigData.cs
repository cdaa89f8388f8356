/*
 * Reads and writes user settings through one `ApplicationConfigXml`, held by a lazily created
 * singleton. On/off options are stored as "Y"/"N" strings and returned as bools, and enum options
 * as member names that are parsed back. Per-company settings live in a list of
 * `CompanyConfigInfo`; each setter edits one entry in place and then hands the whole list back to
 * the XML object. The login password also has an in-memory copy that wins over the stored one.
 */
using System;
using System.Collections.Generic;
using GroupOffice.Config.Today;
using GroupOffice.Util;

namespace GroupOffice.Common
{
    /// <summary>
    /// 설정값 (config.xml) 조회/저장. ApplicationConfigXml 의 "Y"/"N" 문자열을 bool 로 다룬다.
    /// </summary>
    public class ApplicationConfigData
    {
        /// <summary>
        /// `ToFlag` is true only for exactly "Y". "N", "y", "" and null all read as false.
        /// </summary>
        private const string FLAG_Y = "Y";
        private const string FLAG_N = "N";

        /// <summary>
        /// Created on first `GetConfig` call, under `lockThis`.
        /// </summary>
        private static ApplicationConfigData instance;
        private static readonly object lockThis = new object();

        private readonly ApplicationConfigXml mConfigXml;
        /// <summary>
        /// The password kept only in memory for this run; when not null, `GetPassword` returns it
        /// instead of the stored one.
        /// </summary>
        private string mSessionPassword;

        private ApplicationConfigData()
        {
            mConfigXml = new ApplicationConfigXml();
        }

        public static ApplicationConfigData GetConfig()
        {
            // Every call takes the lock, so two threads calling first at once still create only
            // one instance.
            lock (lockThis)
            {
                if (instance == null)
                {
                    instance = new ApplicationConfigData();
                }
                return instance;
            }
        }

        private static bool ToFlag(string value)
        {
            return FLAG_Y.Equals(value);
        }

        private static string FromFlag(bool value)
        {
            return value ? FLAG_Y : FLAG_N;
        }

        #region 로그인
        public string GetHost() { return mConfigXml.GetHost(); }
        public void SetHost(string host) { mConfigXml.SetHost(host); }
        public string GetHostContext() { return mConfigXml.GetHostContext(); }
        public string GetCompanyId() { return mConfigXml.GetCompanyID(); }
        /// <summary>
        /// 세션의 회사 (재로그인이 같은 회사로 로그인하도록)
        /// </summary>
        public void SetCompanyId(string companyId) { mConfigXml.SetCompanyID(companyId); }
        public string GetUserID() { return mConfigXml.GetUserID(); }
        public void SetUserID(string userId) { mConfigXml.SetUserID(userId); }
        /// <summary>
        /// A null session password falls back to the stored value. After `SetPassword`, even with
        /// `save` false, the session copy is returned.
        /// </summary>
        public string GetPassword() { return mSessionPassword ?? mConfigXml.GetPassword(); }
        /// <summary>
        /// 재로그인 (ReloginService) 에 쓰는 비밀번호: 비밀번호 저장이면 config.xml 에, 아니면 실행 중에만 둔다
        /// </summary>
        public void SetPassword(string password, bool save)
        {
            mSessionPassword = password;
            // When not saving, the stored password is overwritten with an empty string, so an
            // earlier saved password is cleared.
            mConfigXml.SetPassword(save ? password : string.Empty);
        }
        public bool GetSavePass() { return ToFlag(mConfigXml.GetSavePass()); }
        public void SetSavePass(bool value) { mConfigXml.SetSavePass(FromFlag(value)); }
        public bool GetAutoLoginFlag() { return ToFlag(mConfigXml.GetAutoLogin()); }
        public void SetAutoLoginFlag(bool value) { mConfigXml.SetAutoLogin(FromFlag(value)); }
        public bool GetAutoExecuteFlag() { return ToFlag(mConfigXml.GetAutoExecute()); }
        public void SetAutoExecuteFlag(bool value) { mConfigXml.SetAutoExecute(FromFlag(value)); }
        public string GetXmppPort() { return mConfigXml.GetXmppPort(); }
        #endregion

        #region 알림
        public bool GetAlimPopupFlag() { return ToFlag(mConfigXml.GetAlimPopup()); }
        public void SetAlimPopupFlag(bool value) { mConfigXml.SetAlimPopup(FromFlag(value)); }
        public bool GetAlimSoundFlag() { return ToFlag(mConfigXml.GetAlimSound()); }
        public void SetAlimSoundFlag(bool value) { mConfigXml.SetAlimSound(FromFlag(value)); }
        public bool GetAutoChatWindowFlag() { return ToFlag(mConfigXml.GetAlimAutoChatWindow()); }
        public void SetAlimAutoChatWindowFlag(bool value) { mConfigXml.SetAlimAutoChatWindow(FromFlag(value)); }
        public bool GetMobileAlimFlag() { return ToFlag(mConfigXml.GetPcConMobileAlim()); }
        public void SetMobileAlimFlag(bool value) { mConfigXml.SetPcConMobileAlim(FromFlag(value)); }
        public string GetMobileAlimIdleMin() { return mConfigXml.GetMobileAlimIdleMin(); }
        public void SetMobileAlimIdleMin(string minutes) { mConfigXml.SetMobileAlimIdleMin(minutes); }
        public bool GetNoteMailAutoOpenFlag() { return ToFlag(mConfigXml.GetNoteMailAutoOpen()); }
        public void SetNoteMailAutoOpenFlag(bool value) { mConfigXml.SetNoteMailAutoOpen(FromFlag(value)); }
        #endregion

        #region 기타
        public bool GetAwayUseFlag() { return ToFlag(mConfigXml.GetAwayUse()); }
        public void SetAwayUseFlag(bool value) { mConfigXml.SetAwayUse(FromFlag(value)); }
        public bool GetLockMessengerFlag() { return ToFlag(mConfigXml.GetLockMessenger()); }
        public void SetLockMessengerFlag(bool value) { mConfigXml.SetLockMessenger(FromFlag(value)); }
        public bool GetNoteMailWPFChromiumUse() { return ToFlag(mConfigXml.GetNoteMailWPFChromiumUse()); }
        public void SetNoteMailWPFChromiumUse(bool value) { mConfigXml.SetNoteMailWPFChromiumUse(FromFlag(value)); }
        public bool IsHardwareAccel() { return ToFlag(mConfigXml.GetHardwareAccel()); }
        public void SetHardwareAccel(bool value) { mConfigXml.SetHardwareAccel(FromFlag(value)); }
        /// <summary>
        /// An empty stored path falls back to the application's default download folder; otherwise
        /// the stored path is returned.
        /// </summary>
        public string GetDownloadPath() { return StringUtil.isEmpty(mConfigXml.GetDownloadPath()) ? FileUtil.GetApplicationDownloadPath() : mConfigXml.GetDownloadPath(); }
        public void SetDownloadPath(string path) { mConfigXml.SetDownloadPath(path); }
        /// <summary>
        /// Replaces the stored sequence with an empty dictionary.
        /// </summary>
        public void ClearTodaySequence() { mConfigXml.SetTodaySequence(new Dictionary<string, string>()); }
        #endregion

        #region 오늘업무 설정
        /// <summary>
        /// `Enum.Parse` is case-sensitive. It throws if the stored string is null or names no
        /// member of `TodayMailBox`; the other two enum getters below behave the same way.
        /// </summary>
        public TodayMailBox GetTodayMailBox() { return (TodayMailBox)Enum.Parse(typeof(TodayMailBox), mConfigXml.GetTodayMailBox()); }
        public void SetTodayMailBox(TodayMailBox value) { mConfigXml.SetTodayMailBox(value.ToString()); }
        public TodayMailTerm GetTodayMailTerm() { return (TodayMailTerm)Enum.Parse(typeof(TodayMailTerm), mConfigXml.GetTodayMailTerm()); }
        public void SetTodayMailTerm(TodayMailTerm value) { mConfigXml.SetTodayMailTerm(value.ToString()); }
        public TodayMailIsRead GetTodayMailIsRead() { return (TodayMailIsRead)Enum.Parse(typeof(TodayMailIsRead), mConfigXml.GetTodayMailIsRead()); }
        public void SetTodayMailIsRead(TodayMailIsRead value) { mConfigXml.SetTodayMailIsRead(value.ToString()); }
        public bool GetTodayAutoRefreshFlag() { return ToFlag(mConfigXml.GetTodayAutoRefresh()); }
        public void SetTodayAutoRefreshFlag(bool value) { mConfigXml.SetTodayAutoRefresh(FromFlag(value)); }
        /// <summary>
        /// 자동갱신 주기 (분)
        /// </summary>
        public string GetTodayAutoRefreshPeriod() { return mConfigXml.GetTodayAutoRefreshPeriod(); }
        public void SetTodayAutoRefreshPeriod(string minutes) { mConfigXml.SetTodayAutoRefreshPeriod(minutes); }
        #endregion

        #region 조직도 리비전
        public void SetFavoriteRevnum(string revnum) { mConfigXml.SetFavoriteRevNum(revnum); }
        public string GetOrgDeptsRevnum() { return mConfigXml.GetOrgDeptsRevNum(); }
        public void SetOrgDeptsRevnum(string revnum) { mConfigXml.SetOrgDeptsRevNum(revnum); }
        public string GetOrgUsersRevnum() { return mConfigXml.GetOrgUsersRevNum(); }
        public void SetOrgUsersRevnum(string revnum) { mConfigXml.SetOrgUsersRevNum(revnum); }
        public string GetOrgRelationRevnum() { return mConfigXml.GetOrgRelationRevNum(); }
        public void SetOrgRelationRevnum(string revnum) { mConfigXml.SetOrgRelationRevNum(revnum); }

        /// <summary>
        /// Blanks the department, user and relation revision numbers. The favorite revision is not
        /// touched.
        /// </summary>
        public void ClearOrgRevision()
        {
            mConfigXml.SetOrgDeptsRevNum("");
            mConfigXml.SetOrgUsersRevNum("");
            mConfigXml.SetOrgRelationRevNum("");
        }
        #endregion

        #region 회사별 설정
        public List<CompanyConfigInfo> GetCompanyConfigs()
        {
            // A missing list is replaced through the `CompanyConfigInfos` property. Entries added
            // through `GetOrAddCompanyConfig` then go into that list.
            if (mConfigXml.GetCompanyConfigInfos() == null)
            {
                mConfigXml.CompanyConfigInfos = new List<CompanyConfigInfo>();
            }
            return mConfigXml.GetCompanyConfigInfos();
        }

        public void SetCompanyConfigs(List<CompanyConfigInfo> configs) { mConfigXml.SetCompanyConfigInfos(configs); }

        public CompanyConfigInfo GetCompanyConfig(string companyId)
        {
            // Returns the first entry whose `CompanyId` matches, or null when there is none.
            return GetCompanyConfigs().Find(info => info.CompanyId == companyId);
        }

        /// <summary>
        /// 회사 설정이 없으면 기본값으로 추가한다
        /// </summary>
        public CompanyConfigInfo GetOrAddCompanyConfig(string companyId)
        {
            // A new entry gets only its `CompanyId`; every other field keeps its default until a
            // setter fills it.
            CompanyConfigInfo info = GetCompanyConfig(companyId);
            if (info == null)
            {
                info = new CompanyConfigInfo() { CompanyId = companyId };
                GetCompanyConfigs().Add(info);
            }
            return info;
        }

        public void SetCompanySortFlag(string companyId, string sortFlag)
        {
            GetOrAddCompanyConfig(companyId).SortFlag = sortFlag;
            // Edits the entry inside the list, then writes the whole list back.
            SetCompanyConfigs(GetCompanyConfigs());
        }

        public void ClearSortFlag()
        {
            // Resets `SortFlag` to "0" for every stored company, then writes the list back.
            GetCompanyConfigs().ForEach(info => info.SortFlag = "0");
            SetCompanyConfigs(GetCompanyConfigs());
        }

        public void SetCompanyDeptOrderConfigUse(string companyId, bool use)
        {
            // Stored as "1"/"0", unlike the "Y"/"N" flags used elsewhere in this class.
            GetOrAddCompanyConfig(companyId).DeptOrderConfigUse = use ? "1" : "0";
            SetCompanyConfigs(GetCompanyConfigs());
        }

        public void SetCompanyDeptOrderConfigByString(string companyId, string orderString)
        {
            GetOrAddCompanyConfig(companyId).DeptOrderConfigByString = orderString;
            SetCompanyConfigs(GetCompanyConfigs());
        }

        /// <summary>
        /// 조직도 툴팁에 보일 프로필 항목 ("grade,job,...")
        /// </summary>
        public void SetCompanyProfileVisibleItems(string companyId, string items)
        {
            GetOrAddCompanyConfig(companyId).ProfileVisibleItems = items;
            SetCompanyConfigs(GetCompanyConfigs());
        }

        public bool isDeptOrderConfigUse(string companyId)
        {
            CompanyConfigInfo info = GetCompanyConfig(companyId);
            // True only when an entry exists for the company and its value is exactly "1".
            return info != null && "1".Equals(info.DeptOrderConfigUse);
        }
        #endregion
    }
}
