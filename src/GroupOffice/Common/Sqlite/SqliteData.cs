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
        public const int DATABASE_VERSION = 2;
        public const string DATABASE_FILE = "groupoffice.db";

        public const string TABLE_WINDOW = "TB_WINDOW";
        public const string TABLE_CHAT_TOPMOST = "TB_CHAT_TOPMOST";

        private static readonly string[] TABLES = { TABLE_WINDOW, TABLE_CHAT_TOPMOST };

        private static readonly string[] CREATE_TABLES =
        {
            "CREATE TABLE IF NOT EXISTS " + TABLE_WINDOW + " (identity TEXT PRIMARY KEY, width TEXT, height TEXT)",
            "CREATE TABLE IF NOT EXISTS " + TABLE_CHAT_TOPMOST + " (windowTag TEXT PRIMARY KEY)"
        };

        protected SQLiteConnection mConnection;

        public static string GetDatabasePath()
        {
            return Path.Combine(FileUtil.GetApplicationDataPath(), DATABASE_FILE);
        }

        protected void SetConnection()
        {
            mConnection = new SQLiteConnection("Data Source=" + GetDatabasePath() + ";Version=3;");
            mConnection.Open();
        }

        public void Close()
        {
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
                bool recreate = ExecuteScalarInt("PRAGMA user_version") != DATABASE_VERSION;
                if (recreate)
                {
                    Logger.writeInfo("SqliteData/CheckDatabaseVersion create tables version=" + DATABASE_VERSION);
                    foreach (string table in TABLES)
                    {
                        ExecuteNonQuery("DROP TABLE IF EXISTS " + table);
                    }
                }
                foreach (string sql in CREATE_TABLES)
                {
                    ExecuteNonQuery(sql);
                }
                ExecuteNonQuery("PRAGMA user_version = " + DATABASE_VERSION);
                return recreate;
            }
            finally
            {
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
