/*
 * Exports a saved chat to a text file that the user picks. SaveChatFileFromID loads the record
 * asynchronously through SaveChatSqliteTask. On success it passes the content and timestamp to
 * SaveChatFile, which proposes a file name built from the timestamp, shows a save dialog, writes
 * the text and opens it in Notepad. On any other result code the code and message are logged and
 * an alert is shown over the parent window.
 */
using GroupOffice.Common;
using GroupOffice.Common.Sqlite;
using GroupOffice.Config;
using GroupOffice.SaveChat.Data;
using GroupOffice.SaveChat.Model;
using GroupOffice.Util;
using System;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using GroupOffice.Properties;

namespace GroupOffice.SaveChat.Worker
{
    class SaveChatToFile
    {
        public void SaveChatFileFromID( string id, Window parent )
        {
            SaveChatSqliteTask sqliteTask = new SaveChatSqliteTask();
            // The handler is attached before the query starts, so it receives the completion. Only
            // on SUCCESS is result.obj cast to SaveChatDetailModel.
            sqliteTask.delegateTaskComplete += delegate( object obj )
            {
                SqliteResultTO result = obj as SqliteResultTO;
                if( result.code.Equals( GOExCode.SUCCESS ))
                {
                    SaveChatFile( ((SaveChatDetailModel)result.obj).Content,  ((SaveChatDetailModel)result.obj).SaveAt );
                }
                else
                {
                    Logger.writeInfo( new string[] { "SaveChatToFile/SaveChatFileFromID fail code=" + result.code + ", message=" + result.message } );
                    GOMsgBox.Show(Resources.ALERT_SAVECHAT_SAVE_FAIL, parent);
                }
            };

            sqliteTask.GetSaveChatDetail( id );            
        }

        public void SaveChatFile( string content, string saveAt )
        {
            // saveAt must match SaveChatSqliteTask.SAVEAT_FORMAT, or ParseExact throws
            // FormatException. The parsed time becomes the suggested name of twelve digits plus
            // ".txt". Cancelling the dialog writes nothing.
            DateTime dt = System.DateTime.ParseExact( saveAt, SaveChatSqliteTask.SAVEAT_FORMAT, null );
            SaveFileDialog dialog = new SaveFileDialog();
            dialog.FileName = dt.ToString( "yyyyMMddHHmm" ) + ".txt";
            dialog.Filter = "Text Files(*.txt)|*.txt|All(*.*)|*";

            if ( dialog.ShowDialog() == System.Windows.Forms.DialogResult.OK )
            {
                SaveChatFiletoFile( dialog.FileName, content );
            }
        }


        private void SaveChatFiletoFile( string filepath, string content )
        {            
            // File.CreateText replaces an existing file. WriteLine adds a line break after the
            // content. The writer is disposed before Notepad is started, so the text is flushed
            // when Notepad reads it.
            using ( StreamWriter outputFile = File.CreateText( filepath ) )
            {
                outputFile.WriteLine( content );
            }

            System.Diagnostics.Process.Start( "notepad.exe", filepath );

        }
    }
}
