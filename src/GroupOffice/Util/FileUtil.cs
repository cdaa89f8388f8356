/*
 * Resolves the per-user folders under roaming AppData\GroupOffice and creates each one on first
 * request through GetFolder, so every returned directory exists. It also builds names for
 * clipboard captures, appends lines to a replication log, and checks downloaded or image files by
 * size and extension.
 */
using System;
using System.IO;
using System.Windows.Forms;

namespace GroupOffice.Util
{
    /// <summary>
    /// 사용자별 폴더 (config.xml, sqlite, log, thumbnail, url meta cache, download)
    /// </summary>
    public static class FileUtil
    {
        private const string APP_FOLDER = "GroupOffice";
        private static readonly string[] IMAGE_EXTENSIONS = { ".jpg", ".jpeg", ".png", ".gif", ".bmp" };

        public static string GetApplicationPath()
        {
            return Path.GetDirectoryName(typeof(FileUtil).Assembly.Location);
        }

        public static string GetApplicationDataPath()
        {
            // Every other path here is built on this one, so requesting any subfolder also creates
            // the GroupOffice folder.
            return GetFolder(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), APP_FOLDER));
        }

        public static string GetApplicationLogPath()
        {
            return GetFolder(Path.Combine(GetApplicationDataPath(), "log"));
        }

        public static string GetApplicationThumnailPath()
        {
            return GetFolder(Path.Combine(GetApplicationDataPath(), "thumbnail"));
        }

        public static string GetApplicationUrlMetaCachePath()
        {
            return GetFolder(Path.Combine(GetApplicationDataPath(), "urlmeta"));
        }

        public static string GetApplicationDownloadPath()
        {
            return GetFolder(Path.Combine(GetApplicationDataPath(), "download"));
        }

        public static string GetClipboardSaveFileName()
        {
            // The name has one-second resolution, so two captures within the same second get the
            // same file name.
            return Path.Combine(GetFolder(Path.Combine(GetApplicationDataPath(), "clipboard")), "capture_" + DateTime.Now.ToString("yyyyMMddHHmmss") + ".jpg");
        }

        public static void WriteReplicateLog(string message)
        {
            // AppendAllText creates the file if it is missing; each line starts with a local
            // timestamp.
            File.AppendAllText(Path.Combine(GetApplicationLogPath(), "replicate.log"), DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss ") + message + Environment.NewLine);
        }

        /// <summary>
        /// 파일이 존재하고 크기가 size와 같은지
        /// </summary>
        public static bool isValidationFileSize(string filePath, string size)
        {
            if (!File.Exists(filePath))
                return false;
            long length;
            // size is a decimal byte count: "1024" matches only a 1024-byte file, and a
            // non-numeric or null size returns false.
            return long.TryParse(size, out length) && new FileInfo(filePath).Length == length;
        }

        /// <summary>
        /// 내용이 있는 이미지 파일인지
        /// </summary>
        public static bool isValidationImageFile(string filePath)
        {
            if (filePath == null || !File.Exists(filePath) || new FileInfo(filePath).Length == 0)
                return false;
            // Only the extension is checked, lowercased so "A.JPG" passes; the file contents are
            // not inspected.
            return Array.IndexOf(IMAGE_EXTENSIONS, Path.GetExtension(filePath).ToLower()) >= 0;
        }

        private static string GetFolder(string path)
        {
            // CreateDirectory also creates any missing parent folders.
            if (!Directory.Exists(path))
                Directory.CreateDirectory(path);
            return path;
        }
    }
}
