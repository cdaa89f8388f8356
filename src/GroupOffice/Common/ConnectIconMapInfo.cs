/*
 * Caches icon bitmaps by string key in a Hashtable.
 */
using System.Collections;
using System.Windows.Media.Imaging;

namespace GroupOffice.Common
{
    /// <summary>
    /// 한 번 만든 아이콘 이미지 (key 별)
    /// </summary>
    public class ConnectIconMapInfo
    {
        private readonly Hashtable bitmaps = new Hashtable();

        public BitmapSource getConnectBitmap(string key)
        {
            // A missing key returns null, as does a stored value that is not a BitmapSource; a
            // null key throws.
            return bitmaps[key] as BitmapSource;
        }

        public void setConnectBitmap(string key, BitmapSource bitmap)
        {
            bitmaps[key] = bitmap;
        }
    }
}
