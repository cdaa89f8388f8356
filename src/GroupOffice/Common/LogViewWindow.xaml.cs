/*
 * Shows lines appended to the application log file while this window is open. On load it raises
 * logging to Debug, remembers the file length and starts a FileSystemWatcher. Each change reads
 * from the remembered byte offset to the end and adds the new lines to the list on the UI thread.
 * Static fields let the instance-less watcher callback reach the window, the offset and the
 * auto-scroll setting.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;

using GroupOffice.Util;

using System.IO;
using log4net;
using log4net.Config;

namespace GroupOffice.Common
{
    /// <summary>
    /// LogViewWindow.xaml에 대한 상호 작용 논리
    /// </summary>
    public partial class LogViewWindow : Window
    {
        /// <summary>
        /// Toggled by Ctrl+Alt+S. When false, new lines are added without scrolling to the last
        /// one.
        /// </summary>
        static private Boolean AUTO_SCROLL_FLAG = true; 

        /// <summary>
        /// Set by each constructor call, so the static methods act on the most recently created
        /// window.
        /// </summary>
        private static LogViewWindow mLogViewWindow;
        private static String LOG_PATH = FileUtil.GetApplicationLogPath() + "\\" + "groupoffice.log";
        // 보여준 곳까지 (byte): 그 뒤에 쓰인 줄을 보인다
        private static long mReadPosition;
        private FileSystemWatcher watcher;
       

        public LogViewWindow()
        {
            InitializeComponent();

            mLogViewWindow = this;
        }        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.TurnOnLogging(log4net.Core.Level.Debug);
            // Starting at the current end means only lines written after the window loads are
            // shown, not earlier file contents.
            mReadPosition = new FileInfo(LOG_PATH).Length;

            watcher = new FileSystemWatcher();
            watcher.Path = FileUtil.GetApplicationLogPath();
            watcher.Filter = "groupoffice.log";
            // Without a synchronizing object the callback runs on a worker thread, which is why
            // addLog marshals to the Dispatcher.
            watcher.NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite;

            watcher.Changed += new FileSystemEventHandler(OnChanged);
            watcher.EnableRaisingEvents = true;
        }
        // 창을 닫으면 로그 감시도 끝낸다
        protected override void OnClosed(EventArgs e)
        {
            if (watcher != null)
            {
                watcher.Dispose();
            }
            base.OnClosed(e);
        }
        private static void OnChanged(object source, FileSystemEventArgs e)
        {
            if (e.FullPath == LOG_PATH)
            {
                addLog(AUTO_SCROLL_FLAG);
            }
        }

        private void _LogViewerContainer_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
        {
            // Only the left Alt and left Ctrl keys are checked, so the right-hand modifiers do not
            // trigger these shortcuts.
            if (e.Key == Key.Escape || (e.Key == Key.F4 && Keyboard.IsKeyDown(Key.LeftAlt)))
            {
                // Logging returns to Info only when the window is closed through these keys.
                Logger.TurnOnLogging(log4net.Core.Level.Info);
                this.Close();
            }
            else if (e.Key == Key.S && Keyboard.IsKeyDown(Key.LeftCtrl) && Keyboard.IsKeyDown(Key.LeftAlt))
            {
                if (AUTO_SCROLL_FLAG == true) AUTO_SCROLL_FLAG = false;
                else AUTO_SCROLL_FLAG = true;
            }
            else if (e.Key == Key.C && Keyboard.IsKeyDown(Key.LeftCtrl))
            {
                copyToSelectedItem();
            }
        }
        private static void copyToSelectedItem()
        {
            String selectedRecord = "";
            foreach (Object item in mLogViewWindow._Logs.SelectedItems)
            {
                selectedRecord += item.ToString() + Environment.NewLine;
            }
            Clipboard.SetText(selectedRecord);
        }
        private static void addLog(Boolean useAutoScroll)
        {
            // FileShare.ReadWrite allows opening the file while another handle may still be
            // writing to it.
            using (StreamReader stream = new StreamReader(new FileStream(LOG_PATH, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.Default))
            {
                // 지난번 뒤로 쓰인 줄 모두 (파일이 새로 시작했으면 처음부터)
                if (stream.BaseStream.Length >= mReadPosition)
                {
                    // When the file is shorter than the offset, the seek is skipped and reading
                    // starts at byte 0. For example, offset 5000 with a new 1200-byte file reads
                    // all 1200 bytes and sets the offset to 1200.
                    stream.BaseStream.Seek(mReadPosition, SeekOrigin.Begin);
                }
                List<String> newTexts = new List<String>();
                while (!stream.EndOfStream)
                {
                    newTexts.Add(stream.ReadLine());
                }
                // After reading to the end this is the file end as read, so the next change starts
                // after these lines.
                mReadPosition = stream.BaseStream.Position;
                if (newTexts.Count == 0)
                {
                    return;
                }

                // Invoke blocks the watcher thread until the lines are in the list, and the file
                // stays open meanwhile.
                mLogViewWindow.Dispatcher.Invoke((Action)(() =>
                {
                    System.Windows.Controls.ListView _LogView = mLogViewWindow._Logs;
                    foreach (String newText in newTexts)
                    {
                        _LogView.Items.Add(newText);
                    }

                    if (useAutoScroll == true)
                    {
                        _LogView.ScrollIntoView(_LogView.Items[_LogView.Items.Count - 1]);
                    }
                }));
            }
        }

        private void _LogViewerHeader_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            this.DragMove();
        }
    }
}
