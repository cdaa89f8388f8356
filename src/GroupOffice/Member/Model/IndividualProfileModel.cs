/*
 * Builds a display model of one user's profile from a server transfer object. Each field is copied
 * only when it has a value. Apart from name, photos and company, a field is also copied only when
 * the profile exposure settings allow it. convertModelFromTO is the single entry point: it unpacks
 * the payload and its exposure model and, when both exist, runs four fill steps in a fixed order
 * on the same new instance. The last step also records whether any extra information was shown.
 */
using GroupOffice.Member.TransObject;
using GroupOffice.Properties;
using GroupOffice.Util;
using System.Collections.Generic;

namespace GroupOffice.Member.Model
{
    public class IndividualProfileModel
    {
        /// <summary>
        /// Of these properties, id, mailGroup, loginId, locale, timeZone and status are never
        /// assigned by convertModelFromTO, so they stay null on a converted model.
        /// </summary>
        public string id { get; set; }
        public string name { get; set; }
        public string email { get; set; }
        public string employeeNumber { get; set; }
        public string mailGroup { get; set; }
        public string loginId { get; set; }
        public string locale { get; set; }
        public string timeZone { get; set; }
        public string status { get; set; }
        public string position { get; set; }
        public string thumbLarge { get; set; }
        public string thumbSmall { get; set; }
        public string companyName { get; set; }
        public string mobileNo { get; set; }
        public string directTel { get; set; }
        public string repTel { get; set; }
        public string fax { get; set; }
        public string job { get; set; }
        public string messanger { get; set; }
        public string homePage { get; set; }
        public string selfInfo { get; set; }
        public string memo { get; set; }
        public string address { get; set; }
        public string location { get; set; }
        public string birthday { get; set; }
        public bool lunarCal { get; set; }
        public string anniversary { get; set; }
        /// <summary>
        /// Null when the payload or its exposure model was missing; otherwise a list, which may be
        /// empty, built by setDeptNameNgrade.
        /// </summary>
        public List<MemberDeptInfo> deptInfos { get; set; }
        /// <summary>
        /// Starts false and becomes true as soon as setExtraProfile copies any one of its fields,
        /// so a view can tell whether there is extra information to show.
        /// </summary>
        public bool isExtraData { get; set; }

        /// <summary>
        /// upfto itself must not be null, since its data member is read at once. The returned model
        /// is never null, though it may be blank.
        /// </summary>
        public static IndividualProfileModel convertModelFromTO(UserProfileTO upfto)
        {
            IndividualProfileModel apm = new IndividualProfileModel();

            UserProfileData upfdt = upfto.data;
            // Evaluates to null when the payload is null, which keeps the check below from reading
            // through a null reference.
            ProfileExposureInfoModel pfem = upfdt != null ? upfdt.profileExposureInfoModel : null;
            apm.isExtraData = false;
            // Both parts are required; if either is missing, the caller gets a model with every
            // string null, deptInfos null and isExtraData false.
            if(upfdt != null && pfem != null )
            {
                //기본 프로필 설정
                setEssentialProfile(apm, upfdt);
                //사용자 프로필 설정
                setUserProfile(apm, upfdt, pfem);
                //부서명, 직위명 설정
                setDeptNameNgrade(apm, upfdt, pfem);
                //부가 정보 설정
                setExtraProfile(apm, upfdt, pfem);
            }
            return apm;
        }

        /// <summary>
        /// Copies identity and photo fields without consulting any exposure flag, so these show
        /// whenever the server sends them. An empty source value leaves the target property null.
        /// </summary>
        private static void setEssentialProfile(IndividualProfileModel ipm, UserProfileData data)
        {
            //사용자 이름
            if (StringUtil.isNotEmpty(data.name))
            {
                ipm.name = data.name;
            }

            //사용자의 사진(작은 이미지)
            if (StringUtil.isNotEmpty(data.thumbSmall))
            {
                ipm.thumbSmall = data.thumbSmall;
            }
            //사용자의 사진(큰 이미지)
            if (StringUtil.isNotEmpty(data.thumbLarge))
            {
                ipm.thumbLarge = data.thumbLarge;
            }
            //회사명
            if (StringUtil.isNotEmpty(data.companyName))
            {
                ipm.companyName = data.companyName;
            }
        }

        /// <summary>
        /// Each contact field needs both a value that StringUtil.isNotEmpty accepts and its
        /// matching exposure flag. If either is missing, the property stays null.
        /// </summary>
        private static void setUserProfile(IndividualProfileModel ipm, UserProfileData data, ProfileExposureInfoModel profileExposure)
        {
            //직위명 
            if (StringUtil.isNotEmpty(data.position) && profileExposure.position)
            {
                ipm.position = data.position;
            }
            //대표전화번호
            if (StringUtil.isNotEmpty(data.repTel) && profileExposure.repTel)
            {
                ipm.repTel = data.repTel;
            }
            //직통전화번호
            if (StringUtil.isNotEmpty(data.directTel) && profileExposure.directTel)
            {
                ipm.directTel = data.directTel;
            }
            //핸드폰번호
            if (StringUtil.isNotEmpty(data.mobileNo) && profileExposure.mobileNo)
            {
                ipm.mobileNo = data.mobileNo;
            }
            //팩스번호
            if (StringUtil.isNotEmpty(data.fax) && profileExposure.fax)
            {
                ipm.fax = data.fax;
            }
            //이메일
            if (StringUtil.isNotEmpty(data.email) && profileExposure.email)
            {
                ipm.email = data.email;
            }
        }

        /// <summary>
        /// Produces one MemberDeptInfo per department membership and always assigns a list, even an
        /// empty one, to deptInfos.
        /// </summary>
        private static void setDeptNameNgrade(IndividualProfileModel ipm, UserProfileData data, ProfileExposureInfoModel profileExposure)
        {
            List<MemberDeptInfo> deptInfoList = new List<MemberDeptInfo>();
            // The duty exposure flag gates the whole list: when it is false, no department lines
            // are produced at all, and deptInfos is an empty list rather than null.
            if (data.deptMembers != null && profileExposure.duty)
            {
                MemberDeptInfo deptInfo;
                string deptNameGrade;
                foreach (TransObject.DeptMembers deptMember in data.deptMembers)
                {
                    deptInfo = new MemberDeptInfo();
                    deptNameGrade = deptMember.deptName;
                    if (StringUtil.isNotEmpty(deptMember.dutyName) && profileExposure.duty)
                    {
                        // Example: deptName "Sales" with dutyName "Manager" gives "Sales |
                        // Manager"; with an empty dutyName the line is just "Sales".
                        deptNameGrade = deptNameGrade + " | " + deptMember.dutyName;
                    }
                    deptInfo.deptNameGrades = deptNameGrade;
                    // The parent path string is copied unchanged; this code does not format or
                    // split it.
                    deptInfo.deptPaths = deptMember.parentsDeptPath;
                    deptInfoList.Add(deptInfo);
                }
            }
            ipm.deptInfos = deptInfoList;
        }

        /// <summary>
        /// Copies optional personal fields under the same value-plus-flag rule and raises
        /// isExtraData for each field copied.
        /// </summary>
        private static void setExtraProfile(IndividualProfileModel ipm, UserProfileData data, ProfileExposureInfoModel profileExposure)
        {
            //자기소개
            if (StringUtil.isNotEmpty(data.selfInfo) && profileExposure.selfInfo)
            {
                ipm.isExtraData = true;
                ipm.selfInfo = data.selfInfo;
            }
            //사원번호
            if (StringUtil.isNotEmpty(data.employeeNumber) && profileExposure.employeeNumber)
            {
                ipm.isExtraData = true;
                ipm.employeeNumber = data.employeeNumber;
            }
            //직무
            if (StringUtil.isNotEmpty(data.job) && profileExposure.job)
            {
                ipm.isExtraData = true;
                ipm.job = data.job;
            }
            //사무실위치
            if (StringUtil.isNotEmpty(data.location) && profileExposure.location)
            {
                ipm.isExtraData = true;
                ipm.location = data.location;
            }
            //홈페이지
            if (StringUtil.isNotEmpty(data.homePage) && profileExposure.homePage)
            {
                ipm.isExtraData = true;
                ipm.homePage = data.homePage;
            }

            //메신저
            if (StringUtil.isNotEmpty(data.messanger) && profileExposure.messanger)
            {
                ipm.isExtraData = true;
                ipm.messanger = data.messanger;
            }
            //생일
            if (StringUtil.isNotEmpty(data.birthday) && profileExposure.birthday)
            {
                ipm.isExtraData = true;
                // Lunar is true only when lunarCal is non-empty and equals "true" ignoring case,
                // so "True" counts but "yes" or "1" do not. Without a shown birthday, lunarCal
                // stays false.
                ipm.lunarCal = StringUtil.isNotEmpty(data.lunarCal) && data.lunarCal.ToLower().Equals("true");
                // For a lunar birthday the converted date gets the localized LAB_LUNAR label in
                // parentheses in front; a solar birthday gets no prefix.
                ipm.birthday = (ipm.lunarCal ? "(" + Resources.LAB_LUNAR + ")" : "") + TimeUtil.ConvertProfileTime(data.birthday);
            }
            //기념일
            if (StringUtil.isNotEmpty(data.anniversary) && profileExposure.anniversary)
            {
                ipm.isExtraData = true;
                ipm.anniversary = TimeUtil.ConvertProfileTime(data.anniversary);
            }
            //집주소
            if (StringUtil.isNotEmpty(data.address) && profileExposure.address)
            {
                ipm.isExtraData = true;
                ipm.address = data.address;
            }
            //메모
            if (StringUtil.isNotEmpty(data.memo) && profileExposure.memo)
            {
                ipm.isExtraData = true;
                ipm.memo = data.memo;
            }
        }

    }

    /// <summary>
    /// Holds one display line for a department membership, filled by setDeptNameNgrade.
    /// </summary>
    public class MemberDeptInfo
    {
        public string deptNameGrades { get; set; }  //부서명, 직위명
        public string deptPaths { get; set; }       //부서 경로
    }

}
