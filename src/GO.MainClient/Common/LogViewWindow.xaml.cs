using System;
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
        static private Boolean AUTO_SCROLL_FLAG = true; 

        private static LogViewWindow mLogViewWindow;
        private static String LOG_PATH = FileUtil.GetApplicationLogPath() + "\\" + "groupoffice.log";
       

        public LogViewWindow()
        {
            InitializeComponent();

            mLogViewWindow = this;
        }        
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Logger.TurnOnLogging(log4net.Core.Level.Debug);

            FileSystemWatcher watcher = new FileSystemWatcher();
            watcher.Path = FileUtil.GetApplicationLogPath();
            watcher.Filter = "groupoffice.log";
            watcher.NotifyFilter = NotifyFilters.Size | NotifyFilters.LastWrite;

            watcher.Changed += new FileSystemEventHandler(OnChanged);
            watcher.EnableRaisingEvents = true;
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
            if (e.Key == Key.Escape || (e.Key == Key.F4 && Keyboard.IsKeyDown(Key.LeftAlt)))
            {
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
            using (StreamReader stream = new StreamReader(new FileStream(LOG_PATH, FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.Default))
            {
                String lastText = "";
                while (!stream.EndOfStream)
                {
                    lastText = stream.ReadLine();
                }

                mLogViewWindow.Dispatcher.Invoke((Action)(() =>
                {
                    System.Windows.Controls.ListView _LogView = mLogViewWindow._Logs;
                    _LogView.Items.Add(lastText);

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
