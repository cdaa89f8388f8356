/*
 * Stores and reads one width and height pair per window identity in a SQLite table, using the
 * connection inherited from SqliteData. The constructor calls SetConnection before either method
 * can use mConnection. Sizes are written as strings and parsed back to doubles on read.
 */
using System.Data.SQLite;
using GroupOffice.Common.Sqlite;

namespace GroupOffice.Common.BaseWindow.Data
{
    /// <summary>
    /// 창 크기 저장 (창 identity 별)
    /// </summary>
    class BaseWindowSqliteData : SqliteData
    {
        public BaseWindowSqliteData()
        {
            SetConnection();
        }

        public object saveWindowSize(string identity, string width, string height)
        {
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                // The values must be added in the same order as the ? placeholders. INSERT OR
                // REPLACE replaces any existing row that conflicts on a unique key.
                command.CommandText = "INSERT OR REPLACE INTO " + TABLE_WINDOW + " (identity, width, height) VALUES (?, ?, ?)";
                command.Parameters.AddWithValue("identity", identity);
                command.Parameters.AddWithValue("width", width);
                command.Parameters.AddWithValue("height", height);
                return command.ExecuteNonQuery();
            }
        }

        /// <summary>
        /// 저장된 크기 {width, height}, 없으면 null
        /// </summary>
        public object getWindowSize(string identity)
        {
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                command.CommandText = "SELECT width, height FROM " + TABLE_WINDOW + " WHERE identity=?";
                command.Parameters.AddWithValue("identity", identity);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    if (reader.Read())
                    {
                        // Example: stored "800" and "600" return {800.0, 600.0}. double.Parse uses
                        // the current culture and throws on text it cannot parse.
                        return new double[] { double.Parse(reader.GetString(0)), double.Parse(reader.GetString(1)) };
                    }
                }
            }
            return null;
        }
    }
}
