// Stand-in for the groupware server: one user's profile. The profile carries every field the
// user has, and the exposure flags say which of them the program may show: an item is exposed when it is in the
// visibleProfileItems of the user's company (the same list the profile config path answers).
using System.Collections.Generic;
using System.Linq;

namespace GroupOfficeServer
{
    public partial class StandInServer
    {
        public const string UrlUserProfile = "/api/user/profile";

        /// <summary>The items of ProfileExposureInfoModel, in its order.</summary>
        public static readonly string[] ProfileItems = { "position", "repTel", "directTel", "mobileNo", "fax", "email", "duty", "selfInfo",
            "employeeNumber", "job", "location", "homePage", "messanger", "birthday", "anniversary", "address", "memo" };

        void RegisterProfileRoutes()
        {
            Map("GET", UrlUserProfile, UserProfile);
        }

        // GET /api/user/profile/{userId} -> UserProfileTO {code, data: UserProfileData}; the flags are JSON booleans
        object UserProfile(Call c)
        {
            User u = State.UserById(c.Sub);
            if (u == null) return c.Fail(404, "404", "no user " + c.Sub);
            Company company = State.CompanyOf(u.companyId);
            List<string> visible = company.visibleProfileItems ?? new List<string>();
            return Ok(new Dictionary<string, object> {
                { "name", u.name }, { "thumbSmall", u.thumbnail ?? "" }, { "thumbLarge", u.thumbnail ?? "" }, { "companyName", company.name },
                { "position", u.position ?? "" }, { "repTel", u.repTel ?? "" }, { "directTel", u.directTel ?? "" },
                { "mobileNo", u.mobileNo ?? "" }, { "fax", u.fax ?? "" }, { "email", u.email ?? "" }, { "selfInfo", u.selfInfo ?? "" },
                { "employeeNumber", u.employeeNumber ?? "" }, { "job", u.job ?? "" }, { "location", u.location ?? "" },
                { "homePage", u.homePage ?? "" }, { "messanger", u.messanger ?? "" }, { "birthday", u.birthday ?? "" },
                { "lunarCal", Bool(u.lunarCal) }, { "anniversary", u.anniversary ?? "" }, { "address", u.address ?? "" },
                { "memo", u.memo ?? "" },
                { "deptMembers", new List<object> { new Dictionary<string, object> {
                    { "deptName", State.Departments.First(d => d.id == u.deptId).name }, { "dutyName", u.dutyName ?? "" },
                    { "parentsDeptPath", DeptPath(u.deptId) } } } },
                { "profileExposureInfoModel", ProfileItems.ToDictionary(item => item, item => (object)visible.Contains(item)) } });
        }

        // "Alpha Corporation > Sales > Sales Team A"
        string DeptPath(string deptId)
        {
            var names = new List<string>();
            for (Department d = State.Departments.FirstOrDefault(x => x.id == deptId); d != null;
                d = string.IsNullOrEmpty(d.parentId) ? null : State.Departments.FirstOrDefault(x => x.id == d.parentId))
            {
                names.Insert(0, d.name);
            }
            return string.Join(" > ", names);
        }
    }
}
