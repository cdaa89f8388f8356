/*
 * Holds the running app's shared state in one static instance, `data`: server address, cookies,
 * HTTPS scope, login user, company, XMPP info, policies and two download request managers. The
 * constructor creates every nested info object, so readers such as `ChatWorker` can use `My` or
 * `Xmpp` without null checks. `WasHost`, `WasPort`, `IsHttps`, `IgnoreSSL`, `RepUserLoginId` and
 * `LegacyLinkMenu` start unset.
 */
using System.Net;
using GroupOffice.Main.Model;

namespace GroupOffice.Common
{
    /// <summary>
    /// 실행 중 공유하는 데이터 (서버, 세션, 로그인 사용자, 회사, 정책)
    /// </summary>
    public class ApplicationCommonData
    {
        /// <summary>
        /// A public static field. Every `ApplicationCommonData.data` access reads whichever
        /// instance is assigned here at that moment.
        /// </summary>
        public static ApplicationCommonData data = new ApplicationCommonData();

        public ApplicationCommonData()
        {
            CookieContainer = new CookieContainer();
            // The HTTPS scope starts at `LOGIN` until it is set otherwise.
            HttpsScope = HttpsScope.LOGIN;
            CurruntCompany = new CompanyInfo();
            GroupCompany = new GroupCompanyInfo();
            My = new MyInfo();
            Xmpp = new XmppInfo();
            functionPolicy = new FunctionPolicy();
            StartArgument = new StartArgumentInfo();
            NoteProcessManager = new NoteProcessManagerInfo();
            ConnectIconMap = new ConnectIconMapInfo();
            UserImageReqManager = new DownloadRequestManager();
            MetaUrlReqManager = new DownloadRequestManager();
        }

        /// <summary>
        /// A single `CookieContainer` is created once per instance and kept here.
        /// </summary>
        public CookieContainer CookieContainer { get; set; }

        public string WasHost { get; set; }
        public string WasPort { get; set; }
        public bool IsHttps { get; set; }
        public bool IgnoreSSL { get; set; }
        public HttpsScope HttpsScope { get; set; }

        public string RepUserLoginId { get; set; }
        public LinkMenuModel LegacyLinkMenu { get; set; }

        public CompanyInfo CurruntCompany { get; set; }
        public GroupCompanyInfo GroupCompany { get; set; }
        public MyInfo My { get; set; }
        public XmppInfo Xmpp { get; set; }
        public FunctionPolicy functionPolicy { get; set; }
        public StartArgumentInfo StartArgument { get; set; }
        public NoteProcessManagerInfo NoteProcessManager { get; set; }

        public ConnectIconMapInfo ConnectIconMap { get; set; }
        /// <summary>
        /// 사용자 사진 다운로드 중복 방지
        /// </summary>
        public DownloadRequestManager UserImageReqManager { get; set; }
        /// <summary>
        /// URL 미리보기 이미지 다운로드 중복 방지
        /// </summary>
        public DownloadRequestManager MetaUrlReqManager { get; set; }
    }
}
