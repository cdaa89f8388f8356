// Stand-in for the groupware server: organisation paths — departments, users, relations and
// domain codes (paged by page/size; departments and users answer what changed after `rdate`, with the revision in
// `date`), favorites, member order and profile item configuration. A session sees the companies its person
// belongs to (its accounts, by repId).
using System;
using System.Collections.Generic;
using System.Linq;

namespace GroupOfficeServer
{
    public partial class StandInServer
    {
        public const string UrlDepartments = "/api/departments/accessible";
        public const string UrlUsers = "/api/users/accessible";
        public const string UrlRelations = "/api/departments/relation/accessible";
        public const string UrlRelationTargets = "/api/departments/relation/target";
        public const string UrlDomainCodes = "/api/domaincode/accessible";
        public const string UrlFavorites = "/api/user/favorite";
        public const string UrlDeptMemberOrder = "/api/departments/members/order";
        public const string UrlProfileConfig = "/api/profile/config";

        void RegisterOrganizationRoutes()
        {
            Map("GET", UrlDepartments, Departments);
            Map("GET", UrlUsers, Users);
            Map("GET", UrlRelationTargets, RelationTargets);
            Map("GET", UrlRelations, Relations);
            Map("GET", UrlDomainCodes, DomainCodes);
            Map("GET", UrlFavorites, c => Ok(FavoriteList(c.Session)));
            Map("POST", UrlFavorites, c => ChangeFavorite(c, true));
            Map("DELETE", UrlFavorites, c => ChangeFavorite(c, false));
            Map("GET", UrlDeptMemberOrder, DeptMemberOrder);
            Map("GET", UrlProfileConfig, ProfileConfig);
        }

        int PageSize(Call c)
        {
            int size = c.IntParam("size", 0);
            return size <= 0 || size > State.PageSizeLimit ? State.PageSizeLimit : size;
        }

        static bool Changed(DateTime stamp, DateTime? deletedAt, DateTime? since)
        {
            return since == null ? deletedAt == null : stamp > since.Value;
        }

        // ?page&size&rdate -> DepartmentTO {code, data:[DepartmentData], page, date}. A company's root department is the
        // company itself: it comes only as the parent in relations, and the program makes its row (MakeSiteRootOrg).
        object Departments(Call c)
        {
            var companies = State.CompanyIds(c.Session);
            DateTime? since = State.ParseStamp(c.Param("rdate"));
            var list = State.Departments.Where(d => companies.Contains(d.companyId) && !string.IsNullOrEmpty(d.parentId)
                && Changed(d.Stamp, d.DeletedAt, since)).ToList();
            return Paged(list, c.IntParam("page", 0), PageSize(c), State.Format(State.Revision), d => new Dictionary<string, object> {
                { "id", d.id }, { "name", d.name }, { "searchName", (d.name ?? "").Replace(" ", "") },
                { "sortOrder", d.sortOrder }, { "email", d.email ?? "" }, { "companyId", d.companyId },
                { "createdAt", d.DeletedAt == null ? State.Format(d.CreatedAt) : null },
                { "updatedAt", d.DeletedAt == null ? State.Format(d.Stamp) : null },
                { "deletedAt", State.Format(d.DeletedAt) } });
        }

        // ?page&size&rdate -> UsersTO {code, data:[UsersData], page, date}
        object Users(Call c)
        {
            var companies = State.CompanyIds(c.Session);
            DateTime? since = State.ParseStamp(c.Param("rdate"));
            var list = State.Users.Where(u => companies.Contains(u.companyId) && Changed(u.Stamp, u.DeletedAt, since)).ToList();
            return Paged(list, c.IntParam("page", 0), PageSize(c), State.Format(State.Revision), u => new Dictionary<string, object> {
                { "userId", u.userId }, { "repId", u.repId }, { "name", u.name }, { "searchName", (u.name ?? "").Replace(" ", "") },
                { "email", u.email ?? "" }, { "position", u.position ?? "" }, { "positionId", u.positionId ?? "" },
                { "grade", u.grade ?? "" }, { "gradeId", u.gradeId ?? "" }, { "employeeNumber", u.employeeNumber ?? "" },
                { "mobileNo", u.mobileNo ?? "" }, { "directTel", u.directTel ?? "" }, { "repTel", u.repTel ?? "" },
                { "fax", u.fax ?? "" }, { "thumbnail", u.thumbnail ?? "" },
                { "customFieldA", u.customFieldA }, { "customFieldB", u.customFieldB }, { "customFieldC", u.customFieldC },
                { "customFieldD", u.customFieldD }, { "customFieldE", u.customFieldE },
                { "job", u.job ?? "" }, { "selfInfo", u.selfInfo ?? "" }, { "birthday", u.birthday ?? "" },
                { "anniversary", u.anniversary ?? "" }, { "status", u.status ?? "normal" }, { "companyId", u.companyId },
                { "createdAt", u.DeletedAt == null ? State.Format(u.CreatedAt) : null },
                { "updatedAt", u.DeletedAt == null ? State.Format(u.Stamp) : null },
                { "deletedAt", State.Format(u.DeletedAt) } });
        }

        // ?rdate -> RelationTargetTO {code, data:[companyId]}: the companies whose relations changed after rdate
        object RelationTargets(Call c)
        {
            DateTime? since = State.ParseStamp(c.Param("rdate"));
            return Ok(State.CompanyIds(c.Session)
                .Where(id => since == null || State.CompanyOf(id).RelationStamp > since.Value).ToList());
        }

        // ?page&size&companies=1,2 -> RelationTO {code, data:[RelationData], page, date}; one RelationData per department
        object Relations(Call c)
        {
            var asked = (c.Param("companies") ?? "").Split(',').Select(s => s.Trim()).ToList();
            var companies = State.CompanyIds(c.Session).Where(asked.Contains).ToList();
            var parents = State.Departments.Where(d => d.DeletedAt == null && companies.Contains(d.companyId)).ToList();
            return Paged(parents, c.IntParam("page", 0), PageSize(c), State.Format(State.Revision), d => new Dictionary<string, object> {
                { "id", d.id }, { "sortOrder", d.sortOrder }, { "companyId", d.companyId },
                { "root", Bool(string.IsNullOrEmpty(d.parentId)) }, { "sortFlag", d.sortFlag ?? "false" },
                { "depts", State.Departments.Where(x => x.DeletedAt == null && x.companyId == d.companyId && x.parentId == d.id)
                    .Select(x => new Dictionary<string, object> {
                        { "id", x.id }, { "sortOrder", x.sortOrder }, { "sortFlag", x.sortFlag ?? "false" },
                        { "createdAt", State.Format(x.CreatedAt) } }).ToList() },
                { "deptMembers", State.Users.Where(u => u.DeletedAt == null && u.companyId == d.companyId && u.deptId == d.id)
                    .Select(u => new Dictionary<string, object> {
                        { "userId", u.userId }, { "sortOrder", u.sortOrder }, { "dutyId", u.dutyId }, { "dutyName", u.dutyName },
                        { "memberType", u.memberType }, { "createdAt", State.Format(u.CreatedAt) } }).ToList() } });
        }

        // ?page&size -> DomainCodesTO {code, data:[DomainCodeData], page}. Not capped by PageSizeLimit: the client's
        // SyncDomainCodes empties its table before each page, so only one page can be kept.
        object DomainCodes(Call c)
        {
            var companies = State.CompanyIds(c.Session);
            var list = State.DomainCodes.Where(d => companies.Contains(d.companyId)).ToList();
            return Paged(list, c.IntParam("page", 0), c.IntParam("size", 0), null, d => new Dictionary<string, object> {
                { "id", d.id }, { "code", d.code }, { "name", d.name }, { "codeType", d.codeType },
                { "sortOrder", d.sortOrder }, { "companyId", d.companyId } });
        }

        // GetFavoriteUserTO data: [FavoriteUserData {id, name, email, position, thumbnail, companyId}]
        List<object> FavoriteList(Session s)
        {
            List<string> ids;
            if (!State.Favorites.TryGetValue(s.RepId, out ids)) return new List<object>();
            var companies = State.CompanyIds(s);
            return ids.Select(State.UserById).Where(u => u != null && companies.Contains(u.companyId))
                .Select(u => (object)new Dictionary<string, object> {
                    { "id", u.userId }, { "name", u.name }, { "email", u.email ?? "" }, { "position", u.position ?? "" },
                    { "thumbnail", u.thumbnail ?? "" }, { "companyId", u.companyId } }).ToList();
        }

        // POST / DELETE /api/user/favorite/{userId} (or userId in the query or the JSON body) -> the new list
        object ChangeFavorite(Call c, bool add)
        {
            string userId = c.Sub.Length > 0 ? c.Sub : c.Param("userId");
            if (State.UserById(userId) == null) return c.Fail(404, "404", "no user " + userId);
            List<string> ids;
            if (!State.Favorites.TryGetValue(c.Session.RepId, out ids)) State.Favorites[c.Session.RepId] = ids = new List<string>();
            ids.Remove(userId);
            if (add) ids.Add(userId);
            return Ok(FavoriteList(c.Session));
        }

        // -> DeptMemberOrderConfigTO {code, data:[{use, orderItems, companyId}]}, for the companies that configure it
        object DeptMemberOrder(Call c)
        {
            return Ok(State.CompanyIds(c.Session).Select(State.CompanyOf)
                .Where(co => co.memberOrder != null && co.memberOrder.Count > 0)
                .Select(co => new Dictionary<string, object> { { "use", "true" }, { "orderItems", co.memberOrder }, { "companyId", co.id } })
                .ToList());
        }

        // ?companyId -> ProfileVisibleItemsTO {code, data:{allowed, visibleProfileItems}}
        object ProfileConfig(Call c)
        {
            string companyId = c.Param("companyId") ?? c.Session.CompanyId;
            if (!State.CompanyIds(c.Session).Contains(companyId)) return c.Fail(404, "404", "no company " + companyId);
            Company co = State.CompanyOf(companyId);
            return Ok(new Dictionary<string, object> {
                { "allowed", co.profileAllowed ?? "false" }, { "visibleProfileItems", co.visibleProfileItems ?? new List<string>() } });
        }
    }
}
