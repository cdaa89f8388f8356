/*
 * Reads and writes saved chats in one SQLite table, where each row is an id with a title, save
 * time and content. The constructor opens mConnection, and each method runs one parameterized
 * command on it. The owner must call Close afterwards, as SaveChatSqliteTask does in its finally
 * block. Rows read back go through readModel, which depends on the column order in COLUMNS.
 */
using System.Collections.Generic;
using System.Data.SQLite;
using GroupOffice.Common.Sqlite;
using GroupOffice.SaveChat.Model;

namespace GroupOffice.SaveChat.Data
{
    /// <summary>
    /// 저장한 대화 (제목, 저장 시각, 내용)
    /// </summary>
    class SaveChatSqliteData : SqliteData
    {
        /// <summary>
        /// readModel reads these columns by position 0 to 3, so any change here must be mirrored
        /// there.
        /// </summary>
        private const string COLUMNS = "id, title, saveAt, content";

        public SaveChatSqliteData()
        {
            SetConnection();
        }

        /// <summary>
        /// 새 id
        /// </summary>
        public string saveChat(string title, string saveAt, string content)
        {
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                // Values are passed as parameters rather than joined into the SQL text; only the
                // table name constant is concatenated.
                command.CommandText = "INSERT INTO " + TABLE_SAVE_CHAT + " (title, saveAt, content) VALUES (?, ?, ?)";
                // A null title is stored as an empty string, so readModel's GetString on column 1
                // finds text for it.
                command.Parameters.AddWithValue("title", title ?? string.Empty);
                command.Parameters.AddWithValue("saveAt", saveAt);
                command.Parameters.AddWithValue("content", content);
                command.ExecuteNonQuery();
            }
            // The new row's id, for example rowid 7, is returned as the string "7", the same form
            // readModel gives Id.
            return mConnection.LastInsertRowId.ToString();
        }

        /// <summary>
        /// 최근 저장한 것부터
        /// </summary>
        public List<SaveChatDetailModel> getSaveChatList()
        {
            List<SaveChatDetailModel> list = new List<SaveChatDetailModel>();
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                // Newest-first order relies on ids growing with each insert.
                command.CommandText = "SELECT " + COLUMNS + " FROM " + TABLE_SAVE_CHAT + " ORDER BY id DESC";
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        list.Add(readModel(reader));
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 없으면 null
        /// </summary>
        public SaveChatDetailModel getSaveChatDetail(string id)
        {
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                command.CommandText = "SELECT " + COLUMNS + " FROM " + TABLE_SAVE_CHAT + " WHERE id=?";
                command.Parameters.AddWithValue("id", id);
                using (SQLiteDataReader reader = command.ExecuteReader())
                {
                    // Only the first matching row is read; no row gives null.
                    return reader.Read() ? readModel(reader) : null;
                }
            }
        }

        public int updateTitle(string id, string title)
        {
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                command.CommandText = "UPDATE " + TABLE_SAVE_CHAT + " SET title=? WHERE id=?";
                command.Parameters.AddWithValue("title", title);
                command.Parameters.AddWithValue("id", id);
                // Returns the number of rows changed, which is 0 when no row has that id.
                return command.ExecuteNonQuery();
            }
        }

        public int deleteSaveChat(string id)
        {
            using (SQLiteCommand command = mConnection.CreateCommand())
            {
                command.CommandText = "DELETE FROM " + TABLE_SAVE_CHAT + " WHERE id=?";
                command.Parameters.AddWithValue("id", id);
                return command.ExecuteNonQuery();
            }
        }

        private SaveChatDetailModel readModel(SQLiteDataReader reader)
        {
            SaveChatDetailModel model = new SaveChatDetailModel();
            // Id comes back as text, so callers compare and pass it in the same string form
            // saveChat returns.
            model.Id = reader.GetInt64(0).ToString();
            model.Title = reader.GetString(1);
            model.SaveAt = reader.GetString(2);
            model.Content = reader.GetString(3);
            return model;
        }
    }
}
