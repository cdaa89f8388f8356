/*
 * Tests SaveChatSqliteTask's save, list, detail, title update and delete against the local SQLite
 * store, plus the text file SaveChatToFile writes. Every call builds a new task, hooks
 * delegateTaskComplete and waits on it through TestEnvironment.Wait, so the helpers read as
 * synchronous. Save, List and Detail each require SUCCESS before casting obj to the type that
 * command returns. Since each test calls CheckDatabaseVersion itself, none of them depends on
 * another test having run first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using GroupOffice.Common;
using GroupOffice.Common.Sqlite;
using GroupOffice.SaveChat.Data;
using GroupOffice.SaveChat.Model;
using GroupOffice.SaveChat.Worker;
using Xunit;

namespace GroupOffice.Tests
{
    [Collection("program")]
    public class SaveChatTests
    {

        static SqliteResultTO Run(Action<SaveChatSqliteTask> start)
        {
            return TestEnvironment.Wait<SqliteResultTO>(done =>
            {
                SaveChatSqliteTask t = new SaveChatSqliteTask();
                // The as-cast yields null instead of throwing if the result has another type; the
                // helpers' code checks then fail on the null.
                t.delegateTaskComplete += obj => done(obj as SqliteResultTO);
                start(t);
            });
        }

        static string Save(string title, string content)
        {
            SqliteResultTO saved = Run(t => t.SaveChat(title, content));
            Assert.Equal(GOExCode.SUCCESS, saved.code);
            // The saved chat's id comes back as a string in obj, and the other commands take that
            // id.
            return (string)saved.obj;
        }

        static List<SaveChatDetailModel> List()
        {
            SqliteResultTO list = Run(t => t.GetSaveChatList());
            Assert.Equal(GOExCode.SUCCESS, list.code);
            return (List<SaveChatDetailModel>)list.obj;
        }

        static SaveChatDetailModel Detail(string id)
        {
            SqliteResultTO detail = Run(t => t.GetSaveChatDetail(id));
            Assert.Equal(GOExCode.SUCCESS, detail.code);
            return (SaveChatDetailModel)detail.obj;
        }

        [Fact]
        public void SavedChatComesBackInTheListAndItsDetail()
        {
            new SqliteData().CheckDatabaseVersion();
            // A newline plus double and single quotes check that such characters go into the store
            // and come back unchanged.
            string text = "[10:01] alice: hello\n[10:02] bob: hi, \"quoted\" 'text'";
            DateTime before = DateTime.Now.AddSeconds(-1);
            string id = Save("Project room", text);
            DateTime after = DateTime.Now.AddSeconds(1);

            // Find returns null when the id is missing, so a lost save fails at the Title read.
            SaveChatDetailModel listed = List().Find(c => c.Id == id);
            Assert.Equal("Project room", listed.Title);
            SaveChatDetailModel detail = Detail(id);
            Assert.Equal("Project room", detail.Title);
            Assert.Equal(text, detail.Content);
            Assert.Equal(listed.SaveAt, detail.SaveAt);

            // the stored time, as SaveChatToFile parses it
            DateTime saveAt = DateTime.ParseExact(detail.SaveAt, SaveChatSqliteTask.SAVEAT_FORMAT, null);
            // before and after bracket the save with a second to spare on each side.
            Assert.InRange(saveAt, before, after);

            // newest first
            string next = Save("Later", "x");
            // The second save's id must sit at index 0, ahead of the chat saved a moment earlier.
            Assert.Equal(next, List()[0].Id);
        }

        [Fact]
        public void TitleUpdateAndDeleteChangeTheList()
        {
            new SqliteData().CheckDatabaseVersion();
            string kept = Save("Kept", "one");
            string renamed = Save("Old title", "two");

            // Update and delete return only a code; their effect is checked through fresh list and
            // detail reads.
            Assert.Equal(GOExCode.SUCCESS, Run(t => t.UpdateSaveChatTitle(renamed, "New title")).code);
            Assert.Equal("New title", List().Find(c => c.Id == renamed).Title);
            Assert.Equal("New title", Detail(renamed).Title);
            Assert.Equal("two", Detail(renamed).Content);

            Assert.Equal(GOExCode.SUCCESS, Run(t => t.DeleteSaveChat(renamed)).code);
            List<SaveChatDetailModel> list = List();
            Assert.Null(list.Find(c => c.Id == renamed));
            Assert.Equal("Kept", list.Find(c => c.Id == kept).Title);
            // Detail of a deleted id still answers SUCCESS, since the helper asserts the code
            // first, and carries null as obj.
            Assert.Null(Detail(renamed));
        }

        [Fact]
        public void SaveChatToFileWritesTheDetailsText()
        {
            new SqliteData().CheckDatabaseVersion();
            // The Korean line checks that non-ASCII text survives the write and File.ReadAllText.
            string text = "[09:00] alice: the minutes\n[09:05] carol: 회의록 감사합니다";
            SaveChatDetailModel detail = Detail(Save("Minutes", text));

            // SaveChatFile's dialog proposes this name; the chosen path goes to SaveChatFiletoFile, which then opens notepad
            string name = DateTime.ParseExact(detail.SaveAt, SaveChatSqliteTask.SAVEAT_FORMAT, null).ToString("yyyyMMddHHmm") + ".txt";
            string path = Path.Combine(TestEnvironment.DataHome, name);
            // SaveChatFiletoFile is non-public, so it is reached by reflection; if its name or
            // binding flags stop matching, GetMethod returns null and the Invoke call fails.
            MethodInfo toFile = typeof(SaveChatToFile).GetMethod("SaveChatFiletoFile", BindingFlags.NonPublic | BindingFlags.Instance);
            try
            {
                // Invoke wraps anything the method throws in TargetInvocationException; only a
                // Win32Exception is let through, because the file is already written by the time
                // notepad would start.
                toFile.Invoke(new SaveChatToFile(), new object[] { path, detail.Content });
            }
            catch (TargetInvocationException e) when (e.InnerException is Win32Exception)
            {
                // no notepad.exe here (Windows side)
            }

            // The file holds the content followed by one Environment.NewLine.
            Assert.Equal(text + Environment.NewLine, File.ReadAllText(path));
        }
    }
}
