/*
 * Turns System.Drawing bitmaps, local image files and icons into WPF images by passing each
 * through an in-memory stream, and writes a WPF bitmap to disk as JPEG. Both BitmapImage paths end
 * in StreamToBitmapImage, which decodes everything before the stream is disposed.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;

namespace GroupOffice.Util
{
    public static class ImageUtil
    {
        public static BitmapImage ResourceToBitmapImage(System.Drawing.Bitmap bitmap)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
                return StreamToBitmapImage(ms);
            }
        }

        /// <summary>
        /// 로컬 이미지 파일, 읽을 수 없으면 기본 이미지
        /// </summary>
        public static BitmapImage GetBitmapImageFromLocalPath(string path, System.Drawing.Bitmap defaultImage)
        {
            try
            {
                // Any failure lands in the catch and yields the default image: a missing or locked
                // file, or bytes that are not an image.
                using (MemoryStream ms = new MemoryStream(File.ReadAllBytes(path)))
                {
                    return StreamToBitmapImage(ms);
                }
            }
            catch (Exception e)
            {
                Logger.writeError("ImageUtil/GetBitmapImageFromLocalPath path=" + path + ", " + e.Message);
                return ResourceToBitmapImage(defaultImage);
            }
        }

        public static BitmapFrame IconToBitmapFram(System.Drawing.Icon icon)
        {
            return IconToBitmapFram(icon, 0);
        }

        public static BitmapFrame IconToBitmapFram(System.Drawing.Icon icon, int index)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                icon.Save(ms);
                // Icon.Save leaves the position at the end, and the decoder must read from the
                // start.
                ms.Position = 0;
                IconBitmapDecoder decoder = new IconBitmapDecoder(ms, BitmapCreateOptions.None, BitmapCacheOption.OnLoad);
                // The index is capped at the last frame, so asking for frame 5 of a three-frame
                // icon returns frame 2.
                return decoder.Frames[Math.Min(index, decoder.Frames.Count - 1)];
            }
        }

        public static void BitmapSourceSaveJpg(string path, BitmapSource source)
        {
            JpegBitmapEncoder encoder = new JpegBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(source));
            // FileMode.Create overwrites any file already at path.
            using (FileStream fs = new FileStream(path, FileMode.Create))
            {
                encoder.Save(fs);
            }
        }

        private static BitmapImage StreamToBitmapImage(MemoryStream ms)
        {
            ms.Position = 0;
            BitmapImage image = new BitmapImage();
            image.BeginInit();
            // OnLoad decodes the whole stream during EndInit, so the callers can dispose it right
            // after. Freeze makes the image read-only and usable from other threads.
            image.CacheOption = BitmapCacheOption.OnLoad;
            image.StreamSource = ms;
            image.EndInit();
            image.Freeze();
            return image;
        }
    }
}
