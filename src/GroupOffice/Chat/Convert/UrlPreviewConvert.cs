/*
 * Builds the URL preview panel for a text bubble in a multi-binding whose first value is the
 * bubble and whose second is its OG metadata. When the message contains a URL, each conversion
 * loads a new Grid from url_preview.xaml under the application path and has UrlConvert fill it.
 * Without metadata, the panel gets only the first matched URL text. Any exception is logged and
 * returns null, the same result as a message with no URL, so the binding shows no panel.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text.RegularExpressions;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Markup;
using GroupOffice.Chat.Model;
using GroupOffice.Chat.UrlMeta;
using GroupOffice.Util;

namespace GroupOffice.Chat.Convert
{
    /// <summary>
    /// 글 말풍선 (LeftTextSpeech, RightTextSpeech) 의 URL 미리보기: values[0] 말풍선, values[1] ogMetaData (바뀌면 다시 만든다).
    /// Chat/UIContent/url_preview.xaml 을 읽어 UrlConvert 로 채운다, 글에 URL 이 없으면 null
    /// </summary>
    class UrlPreviewConvert : IMultiValueConverter
    {
        private static readonly Regex RE_URL = new Regex(@"((https?|ftp)://|w{3}[.])[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|]");

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                LeftTextSpeech left = values[0] as LeftTextSpeech;
                RightTextSpeech right = values[0] as RightTextSpeech;
                string message = left != null ? left.message : right != null ? right.message : null;
                // Only the first URL in the message is used.
                Match match = message == null ? Match.Empty : RE_URL.Match(message);
                if (!match.Success)
                    return null;

                Grid grid;
                // Read on every conversion so each bubble gets its own Grid. A missing file throws
                // and ends in the catch below.
                using (FileStream fs = new FileStream(FileUtil.GetApplicationPath() + "/Chat/UIContent/url_preview.xaml", FileMode.Open, FileAccess.Read))
                {
                    grid = XamlReader.Load(fs) as Grid;
                }

                OGMeta ogMeta = values[1] as OGMeta;
                // With metadata present, the bubble's side decides which UrlConvert filler runs.
                if (ogMeta == null)
                    UrlConvert.setDefaultUrlPreview(grid, match.Value);
                else if (left != null)
                    UrlConvert.convertLeftUrlView(left, grid);
                else
                    UrlConvert.convertRightUrlView(right, grid);
                return grid;
            }
            catch (Exception e)
            {
                Logger.writeError("UrlPreviewConvert Exception " + e.Message);
                return null;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
