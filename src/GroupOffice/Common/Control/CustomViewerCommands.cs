/*
 * Defines a routed command that opens Windows Explorer with a file selected, and binds it to the
 * Window class from the static constructor.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;

using GroupOffice.Util;

namespace GroupOffice.Common.Control
{
    /// <summary>
    /// 뷰어 명령. OpenExplorerSelectCommand: 탐색기에서 파일 선택 (CommandParameter = 파일 경로)
    /// 모든 Window 에 클래스 CommandBinding 으로 등록
    /// </summary>
    public static class CustomViewerCommands
    {
        public static readonly RoutedCommand OpenExplorerSelectCommand = new RoutedCommand("OpenExplorerSelect", typeof(CustomViewerCommands));

        static CustomViewerCommands()
        {
            // The static constructor runs on first use of the class, so the binding exists only
            // once something touches OpenExplorerSelectCommand; the field initializer has already
            // run by this point.
            CommandManager.RegisterClassCommandBinding(typeof(Window), new CommandBinding(OpenExplorerSelectCommand, OpenExplorerSelect_Executed, OpenExplorerSelect_CanExecute));
        }

        private static void OpenExplorerSelect_CanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            // A non-string or empty parameter disables the command.
            e.CanExecute = !string.IsNullOrEmpty(e.Parameter as string);
        }

        private static void OpenExplorerSelect_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            string path = e.Parameter as string;
            Logger.writeInfo("CustomViewerCommands/OpenExplorerSelect path=" + path);
            // Example: C:\docs\a.txt becomes the argument /select,"C:\docs\a.txt"; the quotes keep
            // paths with spaces whole.
            Process.Start("explorer.exe", "/select,\"" + path + "\"");
        }
    }
}
