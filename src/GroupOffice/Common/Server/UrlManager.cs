/*
 * Holds the server-relative paths the client calls and builds the base server address they are
 * appended to. The path fields contain no host, and most are public static fields rather than
 * constants, so any code can reassign them at run time. getDefaultServerURL combines the host and
 * port from ApplicationCommonData with an http or https prefix, and falls back to a fixed default
 * host when no host is configured. getServerURL does the same for a host supplied by the caller,
 * but adds no port and has no fallback. GetServerContext reads the configured host context and
 * returns an empty string for a root context.
 */
using GroupOffice.Util;

using GroupOffice.Common;

namespace GroupOffice.Common.Server
{
    /// <summary>
    /// Know the exact url.
    /// </summary>
    public class UrlManager
    {
        /// <summary>
        ///     API HOST
        /// </summary>
        protected static string DEFAULT_WAS_HOST = "http://was.example";
        /// <summary>
        /// Used by GetServerContext when no context is configured; because it is "/", the
        /// unconfigured case ends up returning an empty string.
        /// </summary>
        private static string WAS_DEFAULT_CONTEXT = "/";

        //API HOST
        ///API VERSION V2
        public static string URL_VERSION = "/api/device/version/check";
        public static string URL_LOGIN = "/api/login";
        public static string URL_OTP_LOGIN = "/api/otpLogin";
        public static string URL_LOGIN_CONFIG = "/api/login/config";
        public static string URL_LOGOUT = "/api/logout";
        public static string URL_ALIVE = "/api/alive";
        public static string URL_TOKENLOGIN = "/api/tokenlogin";
        public static string URL_SSO_LOGIN = "/public/common/sso/pc";
        public static string URL_CHECK_CERT = "/api/check/cert";
        /// <summary>
        /// Same path as URL_HOME_MENU; the two are separate fields, so reassigning one leaves the
        /// other unchanged.
        /// </summary>
        public static string URL_MOBILE_BASE_CONFIG = "/api/mobile/baseconfig";
        public static string URL_CHAT_CONFIG = "/api/chatconfig";
        // 인증서버 회원 연동
        public static string URL_USERS = "/api/users/accessible";
        public static string URL_DEPARTMENT = "/api/departments/accessible";
        public static string URL_RELATION = "/api/departments/relation/accessible";
        public static string URL_RELATION_CHANGED_COMPANIES = "/api/departments/relation/target";
        public static string URL_DOMAIN_CODES = "/api/domaincode/accessible";
        public static string URL_DEPT_MEMBER_ORDER = "/api/departments/members/order";
        public static string URL_USER_SESSION = "/api/user/session";
        public static string URL_USER_FAVORITE = "/api/user/favorite";
        public static string URL_USER_PROFILE = "/api/user/profile";
        public static string URL_PROFILE_VISIBLE_ITEMS = "/api/profile/config";
        public static string URL_APNS_TOKENS = "/api/apns/tokens/online";
        //메일
        public static string MAIL_BASIC_URL = "/app/mail";

        // 알림
        public static string URL_NOTI_COUNT = "/api/home/noti/count";
        public static string URL_NOTI = "/api/home/noti";
        public static string URL_MY_NEWS = "/api/my/news";
        public static string URL_MY_NOTI = "/api/my/noti";
        public static string ULR_HOME_NOTI_NEW = "/api/home/noti/new";
        public static string ULR_MY_NOTI_READALL = "/api/my/noti/readall";

        //note
        public static string URL_NOTEMAIL_NEWCOUNT = "/api/mail/message/count?flag=U&folder=__go_note__";

        //chat
        public static string URL_CHAT_BUDDY = "/api/chat/buddies";
        /// <summary>
        /// URL_CHAT_ROOMS holds the same value, and URL_CHAT_LIST repeats URL_CHAT_BUDDY; each
        /// field can be reassigned on its own.
        /// </summary>
        public static string URL_CHAT_ROOM = "/api/chat/rooms";
        public static string URL_CHAT_PUB = "/api/chat/pubsubs";
        public static string URL_ATTACH_BUDDY = "/api/chat/buddies/attaches";
        public static string URL_ATTACH_ROOM = "/api/chat/rooms/attaches";
        /// <summary>
        /// A bare segment rather than a full API path; it only forms a route when appended after
        /// another path.
        /// </summary>
        public static string URL_ROOM_RENAME_SUB = "/name";
        public static string URL_CHAT_ROOMS = "/api/chat/rooms";
        public static string URL_CHAT_MEMBERS = "/api/chat/members";
        public static string URL_CHAT_LIST = "/api/chat/buddies";
        public static string URL_SEARCH_CHAT_LIST = "/api/chat/buddies/search";
        public static string URL_CHAT_UNREAD = "/api/chat/unread";
        public static string URL_CHAT_FILES = "/api/chat/files";

        //my
        public static string URL_PROFILE_EDIT = "/app/my/profile";
        public static string URL_MESSENGER_LINKS = "/api/messenger/links";
        public static string URL_ALRIM_SETTING = "/app/my/noti";  // 알림 설정

        //home
        public static string URL_HOME_MENU = "/api/mobile/baseconfig"; //홈 메뉴

        //user group
        public static string URL_USERGROUP_LIST = "/api/usergroup/list";

        //pubsub
        public static string URL_CHAT_PUBSUBS_CIRCLE = "/api/chat/pubsubs/circle";

        //app link
        public static string APP_NOTEMAIL = "/app/note";
        public static string APP_NOTEMAIL_WRITE = "/app/note/write";
        public static string APP_NOTEMAIL_READ = "/app/note/read";
        public static string APP_CONFERENCE_CREATE = "/app/conference/create";


        //today list
        public const string today_url_survey = "/api/survey/list/todo?page=0&offset=5&property=id&direction=desc";

        /// <summary>
        /// Unlike the fields above, these today_ values are compile-time constants that already
        /// carry their query strings; each asks for five items, and every one except the mail entry
        /// asks for page 0.
        /// </summary>
        public const string today_url_approval = "/api/approval/todo?page=0&offset=5&property=document.draftedAt&direction=desc";

        public const string today_url_board = "/api/board/myhome/gadget?offset=5&page=0";

        public const string today_url_mail = "/api/mail/message/gadget/today?count=5&type=today";

        public const string today_url_report = "/api/report/undone/today?page=0&offset=5";

        public const string today_url_task = "/api/task/associated?page=0&offset=5";

        public const string today_url_calendar = "/api/calendar/user/me/event/today?page=0&offset=5";

        /// <summary>
        ///  기본 Resource Server URL.
        /// </summary>
        /// <returns></returns>
        public static string getDefaultServerURL()
        {
            return getDefaultServerURL(false);
        }

        /// <summary>
        /// Rebuilds a caller-supplied host with the chosen scheme; a null or empty host is returned
        /// unchanged (null stays null, "" stays ""), and no port or default host is applied.
        /// </summary>
        public static string getServerURL(bool useSSL, string host)
        {
            if (host != null && host.Length > 0)
            {
                string protocal = "http://";
                if (useSSL)
                {
                    protocal = "https://";
                }

                // The host passes through StringUtil.getRemoveProtocalFromUrl before the scheme is
                // prepended, so the scheme always comes from useSSL.
                host = StringUtil.getRemoveProtocalFromUrl(host);

                host = protocal + host;
            }

            return host;
        }

        /// <summary>
        ///  기본 Resource Server URL.
        /// </summary>
        /// <returns></returns>
        public static string getDefaultServerURL(bool useSSL)
        {
            string serverDomain = ApplicationCommonData.data.WasHost;
            string serverPort = ApplicationCommonData.data.WasPort;

            if (serverDomain != null && serverDomain.Length > 0)
            {
                string protocal = "http://";
                if (useSSL)
                {
                    protocal = "https://";
                }

                serverDomain = StringUtil.getRemoveProtocalFromUrl(serverDomain);

                if (serverPort != null && serverPort.Length > 0)
                {
                    return protocal + serverDomain + ":" + serverPort;
                }

                return protocal + serverDomain;
            }

            // With no configured host, the fixed default is returned as is, ignoring both useSSL
            // and any configured port.
            return DEFAULT_WAS_HOST;
        }
        /// <summary>
        /// 서버 컨텍스트 조회
        /// </summary>
        /// <returns></returns>
        public static string GetServerContext()
        {
            string context = ApplicationConfigData.GetConfig().GetHostContext();

            // A null or empty configured context falls back to "/"; only a non-root value such as
            // "/go" is returned as configured.
            if (context == null || context.Equals("")) {
                context = WAS_DEFAULT_CONTEXT;
            }

            // Only an exact "/" collapses to an empty string; a value such as "/go/" is returned
            // with its trailing slash.
            if (context.Equals("/"))
                return "";
            return context;
        }
    }
}
