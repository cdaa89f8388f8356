// Stand-in for the groupware server: thumbnails of attached images.
//   GET /api/chat/thumbnails/{id}.png -> the image scaled down to fit 140 x 140, as PNG (an attachment's
//   `thumbnailPath` in the chat messages, ChatRoutes.cs). The original is the download path /api/chat/files/{id}/{name}
//   (SessionRoutes.cs). Unknown file or not an image: answered as an unknown download (code 404, text/json).
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace GroupOfficeServer
{
    public partial class StandInServer
    {
        public const string UrlThumbnails = "/api/chat/thumbnails";
        const int ThumbnailSize = 140;

        void RegisterAttachRoutes()
        {
            Map("GET", UrlThumbnails, Thumbnail);
        }

        /// <summary>The thumbnail path of an attached image, "" for other files.</summary>
        public static string ThumbnailPath(StoredFile f)
        {
            return IsImage(f.Name) ? UrlThumbnails + "/" + f.Id + ".png" : "";
        }

        object Thumbnail(Call c)
        {
            StoredFile f;
            if (!State.Files.TryGetValue(Path.GetFileNameWithoutExtension(c.Sub), out f) || !IsImage(f.Name))
            {
                c.Fail(200, "404", "no thumbnail " + c.Sub);
                c.ContentType = "text/json; charset=utf-8";
                return null;
            }
            using (Image original = Image.FromStream(new MemoryStream(f.Bytes)))
            {
                double scale = Math.Min(1.0, (double)ThumbnailSize / Math.Max(original.Width, original.Height));
                using (Bitmap small = new Bitmap(original, Math.Max(1, (int)(original.Width * scale)), Math.Max(1, (int)(original.Height * scale))))
                using (MemoryStream png = new MemoryStream())
                {
                    small.Save(png, ImageFormat.Png);
                    c.ContentType = "image/png";
                    c.Output = png.ToArray();
                }
            }
            return null;
        }
    }
}
