/*
 * Keeps the chat window tags marked always-on-top in one SQLite table, where a tag counts as on
 * when a row for it exists. Each instance opens its connection in the constructor, and every query
 * binds the tag as a parameter.
 */
using System.Data.SQLite;
using GroupOffice.Common.Sqlite;

namespace GroupOffice.Chat.Data
{
    /// <summary>
    /// 채팅창 항상 위 표시 (창 tag 별)
    /// </summary>
    class ChatSqliteData : SqliteData
    {
        public ChatSqliteData()
        {
            SetConnection();
        }

        /// <summary>
        /// 표시되어 있으면 1, 아니면 0
        /// </summary>
        public int getChatTopMost(string windowTag)
        {
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                // Returns a row count: 0 means off and 1 or more means on.
                command.CommandText = "SELECT COUNT(*) FROM " + TABLE_CHAT_TOPMOST + " WHERE windowTag=?";
                command.Parameters.AddWithValue("windowTag", windowTag);
                return System.Convert.ToInt32(command.ExecuteScalar());
            }
        }

        public int addChatTopMost(string windowTag)
        {
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                command.CommandText = "INSERT OR REPLACE INTO " + TABLE_CHAT_TOPMOST + " (windowTag) VALUES (?)";
                command.Parameters.AddWithValue("windowTag", windowTag);
                // Returns the number of rows changed.
                return command.ExecuteNonQuery();
            }
        }

        public int removeChatTopMost(string windowTag)
        {
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                // Deletes every row for the tag. Removing a tag that has no row returns 0.
                command.CommandText = "DELETE FROM " + TABLE_CHAT_TOPMOST + " WHERE windowTag=?";
                command.Parameters.AddWithValue("windowTag", windowTag);
                return command.ExecuteNonQuery();
            }
        }
    }
}
