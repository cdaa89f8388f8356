/*
 * Null-tolerant string helpers: emptiness and equality checks, byte-size text, SecureString
 * unwrapping, truncation, and hand-made splitting of file paths and URLs with IndexOf and
 * LastIndexOf. The URL helpers all build on getRemoveProtocalFromUrl, which drops everything up to
 * the first "://".
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Web;
using GroupOffice.Define;

namespace GroupOffice.Util
{
    public static class StringUtil
    {
        public static bool isEmpty(string value)
        {
            // Whitespace-only strings count as empty.
            return value == null || value.Trim().Length == 0;
        }

        public static bool isNotEmpty(object value)
        {
            return value != null && value.ToString().Trim().Length > 0;
        }

        public static bool strEqual(string a, string b)
        {
            // Null and "" compare equal; otherwise the comparison is ordinal and case-sensitive.
            return string.Equals(a ?? "", b ?? "");
        }

        public static string UrlEncode(string value)
        {
            return HttpUtility.UrlEncode(value ?? "");
        }

        /// <summary>
        /// byte 크기를 B/KB/MB/GB 문자열로
        /// </summary>
        public static string byteToStr(double size)
        {
            string[] units = { "B", "KB", "MB", "GB", "TB" };
            int unit = 0;
            // Divides by 1024 until the value is below 1024 or the unit is TB. 1536 gives 1.5KB,
            // 1048576 gives 1MB, and 500 gives 500B, since bytes show no decimal.
            while (size >= 1024 && unit < units.Length - 1)
            {
                size /= 1024;
                unit++;
            }
            return (unit == 0 ? size.ToString("0") : size.ToString("0.#")) + units[unit];
        }

        public static string convertUnSecureString(SecureString secure)
        {
            if (secure == null)
                return string.Empty;
            IntPtr ptr = Marshal.SecureStringToGlobalAllocUnicode(secure);
            try
            {
                return Marshal.PtrToStringUni(ptr);
            }
            finally
            {
                // Zeroes the unmanaged copy before freeing it, even if reading it fails.
                Marshal.ZeroFreeGlobalAllocUnicode(ptr);
            }
        }

        public static string ellipsis(string value, int length)
        {
            if (value == null || value.Length <= length)
                return value;
            // A cut result is length plus three characters long; null passes through unchanged.
            return value.Substring(0, length) + "...";
        }

        public static string getFileNameExtractFromPath(string path)
        {
            // Takes the later of either separator. With neither, idx is -1 and the whole string
            // comes back.
            int idx = Math.Max(path.LastIndexOf('\\'), path.LastIndexOf('/'));
            return path.Substring(idx + 1);
        }

        /// <summary>
        /// url 의 마지막 경로 (query 제외)
        /// </summary>
        public static string getFileNameExtractFromUrl(string url)
        {
            return getFileNameExtractFromPath(getSubExtractFromUrl(url).Split('?')[0]);
        }

        public static FileType getFileTypeFromPath(string path)
        {
            // The extension is lower-cased, so .PDF maps to pdf; a null path or one with no
            // extension gives etc.
            switch (Path.GetExtension(path ?? "").ToLower())
            {
                case ".doc": case ".docx": return FileType.doc;
                case ".hwp": return FileType.hwp;
                case ".pdf": return FileType.pdf;
                case ".ppt": case ".pptx": return FileType.ppt;
                case ".txt": return FileType.txt;
                case ".xls": case ".xlsx": case ".csv": return FileType.xls;
                case ".avi": case ".mp4": case ".mkv": case ".wmv": case ".mov": return FileType.movie;
                case ".mp3": case ".wav": case ".wma": case ".ogg": return FileType.music;
                case ".jpg": case ".jpeg": case ".png": case ".gif": case ".bmp": return FileType.photo;
                default: return FileType.etc;
            }
        }

        public static string getPathExtractFromFilePath(string filePath)
        {
            int idx = Math.Max(filePath.LastIndexOf('\\'), filePath.LastIndexOf('/'));
            // C:\d\f.txt gives C:\d. With no separator the result is empty, which FolderOpen_Click
            // takes as "no folder".
            return idx < 0 ? string.Empty : filePath.Substring(0, idx);
        }

        public static string getRemoveProtocalFromUrl(string url)
        {
            int idx = url.IndexOf("://");
            return idx < 0 ? url : url.Substring(idx + 3);
        }

        /// <summary>
        /// host 를 뺀 경로 (/api/...)
        /// </summary>
        public static string getSubExtractFromUrl(string url)
        {
            string noProtocal = getRemoveProtocalFromUrl(url);
            int idx = noProtocal.IndexOf('/');
            return (url.Length == noProtocal.Length || idx < 0) ? url : noProtocal.Substring(idx);
        }

        /// <summary>
        /// url 캐시 파일 이름
        /// </summary>
        public static string getUrlFileNameFromUrl(string url)
        {
            char[] invalid = Path.GetInvalidFileNameChars();
            char[] name = getRemoveProtocalFromUrl(url).ToCharArray();
            for (int i = 0; i < name.Length; i++)
            {
                if (Array.IndexOf(invalid, name[i]) >= 0 || name[i] == '\\' || name[i] == '/' || name[i] == '?' || name[i] == ':')
                    name[i] = '_';
            }
            return new string(name);
        }

        /// <summary>
        /// 미리보기에 표시할 url (host)
        /// </summary>
        public static string getUrlText(string url)
        {
            return getRemoveProtocalFromUrl(url).Split('/')[0];
        }
    }
}
