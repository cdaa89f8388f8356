/*
 * Fetches a web page and reads its Open Graph preview fields with HtmlAgilityPack. GetMetaData
 * downloads the page as UTF-8 text, hands it to Parse and returns null when anything fails. Parse
 * fills the title, description, url and image. When the og: tag is absent or empty, the title
 * falls back to the title element, the description to the description meta tag and the url to the
 * requested address. The image has no fallback.
 */
using System;
using System.Net;
using System.Text;
using GroupOffice.Util;
using HtmlAgilityPack;

namespace GroupOffice.Chat.UrlMeta
{
    /// <summary>
    /// URL 미리보기: 페이지의 og: 태그 (없으면 title, meta description)
    /// </summary>
    public class OGMeta
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public string Url { get; set; }
        public string Image { get; set; }

        /// <summary>
        /// 페이지를 받아 읽는다, 받지 못하면 null
        /// </summary>
        public static OGMeta GetMetaData(string url)
        {
            try
            {
                using (WebClient client = new WebClient())
                {
                    client.Encoding = Encoding.UTF8;
                    client.Headers.Add(HttpRequestHeader.UserAgent, "GO-PC/" + ControlUtil.GetAppVersionString());
                    return Parse(client.DownloadString(url), url);
                }
            }
            catch (Exception e)
            {
                Logger.writeError("OGMeta/GetMetaData url=" + url + ", Exception " + e.Message);
                return null;
            }
        }

        public static OGMeta Parse(string html, string url)
        {
            HtmlDocument document = new HtmlDocument();
            document.LoadHtml(html);

            OGMeta meta = new OGMeta();
            // Falls back to the page's title element, or null when there is none.
            meta.Title = MetaContent(document, "property", "og:title");
            if (StringUtil.isEmpty(meta.Title))
            {
                HtmlNode title = document.DocumentNode.SelectSingleNode("//title");
                meta.Title = title == null ? null : HtmlEntity.DeEntitize(title.InnerText).Trim();
            }
            meta.Description = MetaContent(document, "property", "og:description") ?? MetaContent(document, "name", "description");
            // Falls back to the requested url, never to null.
            meta.Url = MetaContent(document, "property", "og:url") ?? url;

            // 상대 경로 이미지는 페이지 주소 기준으로
            string image = MetaContent(document, "property", "og:image");
            Uri imageUri;
            if (image != null && Uri.TryCreate(new Uri(url), image, out imageUri))
            {
                image = imageUri.AbsoluteUri;
            }
            meta.Image = image;
            return meta;
        }

        private static string MetaContent(HtmlDocument document, string attribute, string value)
        {
            // Takes only the first meta tag whose attribute has exactly this value. The value is
            // placed inside single quotes in the XPath, and every call here passes a fixed name.
            HtmlNode node = document.DocumentNode.SelectSingleNode("//meta[@" + attribute + "='" + value + "']");
            string content = node == null ? null : node.GetAttributeValue("content", null);
            // Empty content counts as missing. Otherwise, entities such as &amp; are decoded and
            // the text is trimmed.
            return StringUtil.isEmpty(content) ? null : HtmlEntity.DeEntitize(content).Trim();
        }
    }
}
