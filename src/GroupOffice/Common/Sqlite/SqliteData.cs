using System.Data.SQLite;
using System.IO;
using GroupOffice.Util;

namespace GroupOffice.Common.Sqlite
{
    /// <summary>
    /// 로컬 DB (사용자 폴더의 groupoffice.db) 연결과 테이블
    /// </summary>
    public class SqliteData
    {
        /// <summary>
        /// 테이블 구성이 바뀌면 올린다 (PRAGMA user_version)
        /// </summary>
        public const int DATABASE_VERSION = 3;
        /// <summary>
        /// Joined with the application data folder by GetDatabasePath.
        /// </summary>
        public const string DATABASE_FILE = "groupoffice.db";

        /// <summary>
        /// These names are concatenated straight into the DROP and CREATE statements below.
        /// </summary>
        public const string TABLE_WINDOW = "TB_WINDOW";
        public const string TABLE_CHAT_TOPMOST = "TB_CHAT_TOPMOST";

        // 조직도 (OrganizationSqliteData)
        public const string TABLE_DEPARTMENT = "department";
        public const string TABLE_MEMBER = "member";
        public const string TABLE_RELATION = "relation";
        public const string TABLE_DOMAIN_CODES = "domain_codes";
        public const string TABLE_FAVORITE_USER = "favorite_user";

        // 저장한 대화 (SaveChatSqliteData): 사용자가 남긴 것이라 버전이 바뀌어도 지우지 않는다 (TABLES 에 없음)
        public const string TABLE_SAVE_CHAT = "TB_SAVE_CHAT";

        /// <summary>
        /// Only these tables are dropped when the stored version differs from DATABASE_VERSION.
        /// </summary>
        private static readonly string[] TABLES = { TABLE_WINDOW, TABLE_CHAT_TOPMOST, TABLE_DEPARTMENT, TABLE_MEMBER, TABLE_RELATION, TABLE_DOMAIN_CODES, TABLE_FAVORITE_USER };

        /// <summary>
        /// Run on every CheckDatabaseVersion call, not only after a drop. IF NOT EXISTS leaves
        /// existing tables untouched and creates any that are missing, including on a new file.
        /// </summary>
        private static readonly string[] CREATE_TABLES =
        {
            "CREATE TABLE IF NOT EXISTS " + TABLE_WINDOW + " (identity TEXT PRIMARY KEY, width TEXT, height TEXT)",
            "CREATE TABLE IF NOT EXISTS " + TABLE_CHAT_TOPMOST + " (windowTag TEXT PRIMARY KEY)",
            // isCompany=1: MakeSiteRootOrg 가 넣는 회사 행 (부서 id 는 회사의 최상위 부서 id 와 같다)
            "CREATE TABLE IF NOT EXISTS " + TABLE_DEPARTMENT + " (id INTEGER, name TEXT, searchName TEXT, sortOrder INTEGER, email TEXT, companyid INTEGER, isCompany INTEGER DEFAULT 0, useOrg INTEGER)",
            "CREATE TABLE IF NOT EXISTS " + TABLE_MEMBER + " (mem_id INTEGER, repId INTEGER, name TEXT, searchName TEXT, email TEXT, position TEXT, positionId INTEGER, grade TEXT, gradeId INTEGER, employeeNumber TEXT, thumbnail TEXT, mobileNo TEXT"
                + ", directTel TEXT, repTel TEXT, fax TEXT, customFieldA TEXT, customFieldB TEXT, customFieldC TEXT, customFieldD TEXT, customFieldE TEXT, job TEXT, selfInfo TEXT"
                + ", birthday TEXT, anniversary TEXT, companyid INTEGER, status TEXT)",
            // 부서 -> 하위 부서 (child_depts_id) 또는 소속 사용자 (child_member_id) 한 행, parent_id=-1 은 회사
            "CREATE TABLE IF NOT EXISTS " + TABLE_RELATION + " (parent_id INTEGER, child_depts_id INTEGER, child_member_id INTEGER, sortOrder INTEGER, child_dept_sort INTEGER, child_mem_sort INTEGER"
                + ", duty_id INTEGER, duty_name TEXT, member_type TEXT, child_dept_sortFlag INTEGER, companyid INTEGER, isCompany INTEGER DEFAULT 0)",
            "CREATE TABLE IF NOT EXISTS " + TABLE_DOMAIN_CODES + " (id INTEGER, code TEXT, name TEXT, codeType TEXT, sortOrder INTEGER, companyid INTEGER)",
            "CREATE TABLE IF NOT EXISTS " + TABLE_FAVORITE_USER + " (id INTEGER, name TEXT, email TEXT, position TEXT, thumbnail TEXT, companyid INTEGER)",
            "CREATE TABLE IF NOT EXISTS " + TABLE_SAVE_CHAT + " (id INTEGER PRIMARY KEY AUTOINCREMENT, title TEXT, saveAt TEXT, content TEXT)"
        };

        /// <summary>
        /// Null while closed. SetConnection overwrites it without closing an earlier connection, so
        /// each SetConnection should be paired with Close.
        /// </summary>
        protected SQLiteConnection mConnection;

        public static string GetDatabasePath()
        {
            return Path.Combine(FileUtil.GetApplicationDataPath(), DATABASE_FILE);
        }

        protected void SetConnection()
        {
            // System.Data.SQLite creates the file on Open when it does not exist yet.
            mConnection = new SQLiteConnection("Data Source=" + GetDatabasePath() + ";Version=3;");
            mConnection.Open();
        }

        public void Close()
        {
            // A second call finds mConnection null and does nothing.
            if (mConnection != null)
            {
                mConnection.Close();
                mConnection = null;
            }
        }

        /// <summary>
        /// DB 버전이 다르면 테이블을 새로 만든다
        /// </summary>
        /// <returns>새로 만들었으면 true (저장된 리비전을 지워야 한다)</returns>
        public bool CheckDatabaseVersion()
        {
            SetConnection();
            try
            {
                // A new database reports user_version 0, which differs from 3, so recreate is true
                // on the first run as well as after a version bump.
                bool recreate = ExecuteScalarInt("PRAGMA user_version") != DATABASE_VERSION;
                if (recreate)
                {
                    Logger.writeInfo("SqliteData/CheckDatabaseVersion create tables version=" + DATABASE_VERSION);
                    foreach (string table in TABLES)
                    {
                        // IF EXISTS keeps the drop from failing for tables that were never
                        // created.
                        ExecuteNonQuery("DROP TABLE IF EXISTS " + table);
                    }
                }
                foreach (string sql in CREATE_TABLES)
                {
                    ExecuteNonQuery(sql);
                }
                // Written on every call, even when the version was already current.
                ExecuteNonQuery("PRAGMA user_version = " + DATABASE_VERSION);
                return recreate;
            }
            finally
            {
                // Closes even when a statement throws; the exception still reaches the caller.
                Close();
            }
        }

        private void ExecuteNonQuery(string sql)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, mConnection))
            {
                command.ExecuteNonQuery();
            }
        }

        private int ExecuteScalarInt(string sql)
        {
            using (SQLiteCommand command = new SQLiteCommand(sql, mConnection))
            {
                return System.Convert.ToInt32(command.ExecuteScalar());
            }
        }
    }
}
