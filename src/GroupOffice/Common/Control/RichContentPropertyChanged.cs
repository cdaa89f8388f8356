/*
 * Shows chat message text read-only and turns each web address in it into a clickable link.
 * Setting RichContent triggers the whole rebuild. The viewer is first registered with the owning
 * ChatWindow's bubble list. Its text is then cleaned and measured on a wide single-line document,
 * and the measured width is stored in Tag. Next the paragraph is rebuilt from plain runs and
 * hyperlinks. Finally MaxWidth is capped by the chat history panel's width. ReSetWidth reuses the
 * stored Tag width to recompute that cap later, for example after the window resizes.
 */
using GroupOffice.Chat;
using GroupOffice.Chat.Model;
using GroupOffice.Define;
using GroupOffice.Util;
using System;
using System.Diagnostics;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace GroupOffice.Common.Control
{
    class RichTextViewer : RichTextBox
    {
        public const string RichContentPropertyName = "RichContent";
        public const string ContentObjectPropertyName = "ContentObject";

        private static readonly Regex RE_URL =
            new Regex(@"((https?|ftp)://|w{3}[.])[-a-zA-Z0-9+&@#/%?=~_|!:,.;]*[-a-zA-Z0-9+&@#/%=~_|]");

        private static readonly int VIRTUAL_RICHTEXTVIEWER_FETCH_COUNT = 20;
        public static readonly DependencyProperty RichContentProperty =
            DependencyProperty.Register(RichContentPropertyName, typeof(string),
                typeof(RichTextBox),
                new PropertyMetadata(RichContentPropertyChanged));

        public static readonly DependencyProperty ContentObjectProperty =
            DependencyProperty.Register(ContentObjectPropertyName, typeof(object),
            typeof(RichTextBox), new PropertyMetadata());

        public string RichContent
        {
            get
            {
                return (string)GetValue(RichContentProperty);
            }
            set
            {
                SetValue(RichContentProperty, value);
            }
        }

        public object ContentObject
        {
            get
            {
                return GetValue(ContentObjectProperty);
            }
            set
            {
                SetValue(ContentObjectProperty, value);
            }
        }

        public RichTextViewer()
        {
            this.IsReadOnly = true;
        }

        private static void RichContentPropertyChanged(
    DependencyObject dependencyObject,
    DependencyPropertyChangedEventArgs dependencyPropertyChangedEventArgs)
        {
            RichTextViewer rtb = dependencyObject as RichTextViewer;
            if (rtb == null)
            {
                return;
            }

            //RichTextBox가 몇개 존재하는지 검사해서 저장하는 값으로 일정 개수가 넘으면 가상화 처리 해준다
            var chatWindow = (ChatWindow)Window.GetWindow(dependencyObject);
            // The check runs before the add, so the list tops out at 21 entries: at 21 the oldest
            // is removed and the new one brings it back to 21. Registration happens even when the
            // content turns out empty. The cast requires the viewer to sit inside a ChatWindow.
            if (chatWindow.bubbleRichTextViewers.Count > VIRTUAL_RICHTEXTVIEWER_FETCH_COUNT)
            {
                chatWindow.bubbleRichTextViewers.RemoveAt(0);
            }
            chatWindow.bubbleRichTextViewers.Add(dependencyObject);

            // Vertical tabs and tabs are stripped before measuring, so they affect neither the
            // width nor the displayed text; null or empty content leaves the old document in
            // place.
            string content = escapeChareter((string)dependencyPropertyChangedEventArgs.NewValue);
            if (string.IsNullOrEmpty(content))
            {
                return;
            }

            // GetContentWidth replaces rtb.Document with a throwaway measuring document and sets
            // Width to 9999. That is why this call must come before the document is rebuilt and
            // the final Width is assigned. Tag keeps the width for ReSetWidth.
            double contentWidth = GetContentWidth(rtb, content);
            rtb.Document.Blocks.Clear();
            rtb.Tag = contentWidth;

            var flow = new FlowDocument();
            var para = new Paragraph();
            flow.Blocks.Add(para);

            var matchCollection = RE_URL.Matches(content);

            if (matchCollection.Count > 0)
            {
                var i = 0;
                foreach (Match match in RE_URL.Matches(content))
                {
                    if (match.Index != i)
                    {
                        var normal = content.Substring(i, match.Index - i);
                        para.Inlines.Add(new Run(normal));
                    }
                    var link = new Hyperlink(new Run(match.Value));
                    link.Tag = match.Value;
                    link.Click += OnUrlClick;
                    para.Inlines.Add(link);

                    i = match.Index + match.Length;
                }

                // Adds the text after the last link, " now" in that example.
                if (i < content.Length)
                {
                    para.Inlines.Add(new Run(content.Substring(i)));
                }
            }
            else
            {
                para.Inlines.Add(new Run(content));
            }

            rtb.Document = flow;
            rtb.Width = contentWidth;

            double max_width = 200d;

            //채팅창의 창 크기를 가져와서 그 크기를 넘어가면 메세지 박스의 크기를 조절해 준다
            var isRoom = chatWindow.mDataCtx.mChatType == ChatType.room;
            int offSet = 0;

            // Room chats reserve 120 units of the history width and other chats reserve 100.
            if (isRoom)
                offSet = 120;
            else
                offSet = 100;

            double resultWidth = 0;
            // MaxWidth is the smaller of the measured width and the history width less the offset.
            // With contentWidth 300, history 350 and a room chat, the cap is 230. If both values
            // are zero or negative, or the smaller one is negative, the cap falls back to 200.
            if (contentWidth > 0 || chatWindow._chatHistory.ActualWidth - offSet > 0)
            {
                if (contentWidth > (chatWindow._chatHistory.ActualWidth - offSet))
                {
                    resultWidth = chatWindow._chatHistory.ActualWidth - offSet;
                }
                else
                {
                    resultWidth = contentWidth;
                }
            }

            if (resultWidth > 0)
            {
                rtb.MaxWidth = resultWidth;
            }
            else
            {
                rtb.MaxWidth = max_width;
            }
        }

        /// <summary>
        /// Recomputes the MaxWidth of the given box from the width that RichContentPropertyChanged
        /// stored in its Tag. The unboxing cast needs that Tag to hold a double. This viewer's own
        /// ContentObject type picks the offset.
        /// </summary>
        public void ReSetWidth(DependencyObject dependencyObject, ChatWindow parentWindow)
        {
            RichTextBox rtbTarget = dependencyObject as RichTextBox;
            if (rtbTarget == null || ContentObject == null)
            {
                return;
            }

            double width = (double)rtbTarget.Tag;
            rtbTarget.Width = width;
            int offset = 0;
            // The offset is 120 for a LeftTextSpeech in a room and 100 for one outside a room. It
            // is 70 for every other content type.
            if (parentWindow.mDataCtx.mChatType == ChatType.room)
            {
                if (ContentObject.GetType() == typeof(LeftTextSpeech))
                {
                    offset = 120;
                }
                else
                {
                    offset = 70;
                }
            }
            else if (ContentObject.GetType() == typeof(LeftTextSpeech))
            {
                offset = 100;
            }
            else
            {
                offset = 70;
            }

            if (width > parentWindow._chatHistory.ActualWidth - offset)
            {
                rtbTarget.MaxWidth = parentWindow._chatHistory.ActualWidth - offset;
            }
            else
            {
                rtbTarget.MaxWidth = width;
            }
        }

        /// <summary>
        /// 메세지에 따라서 스페이스가 같이 쓰지 않는 사람들을 위해서 강제로 사이즈를 늘려주는 로직 삽입
        /// </summary>
        public static double GetContentWidth(RichTextBox rtb, string content)
        {
            double result = 0;
            FlowDocument flowdocument = new FlowDocument();

            string longerLine = string.Empty;

            // Lines are split on CR and LF with empty pieces dropped, so only the widest non-blank
            // line is measured.
            string[] lines = content.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

            foreach (string line in lines)
            {
                if (longerLine == string.Empty)
                    longerLine = line;

                // Compares byte counts under the system default encoding instead of character
                // counts; on ties the earlier line is kept.
                if (Encoding.Default.GetBytes(longerLine).Length < Encoding.Default.GetBytes(line).Length)
                    longerLine = line;
            }

            //글자 Rect을 구하기 위한 용도의 Document 이므로 무리하게 Document를 복사하는 것보다는
            //새로 만드는 것이 속도 이점이 있음
            Paragraph paragraph = new Paragraph();
            flowdocument.Blocks.Add(paragraph);
            paragraph.Inlines.Add(new Run(longerLine));
            rtb.Document = flowdocument;
            int width = 9999;
            rtb.Width = width;
            rtb.MaxWidth = width;
            // Arranging in a 9999-square area keeps the single line from wrapping, so the end
            // position gives its full natural width.
            rtb.Arrange(new Rect(0, 0, width, width));

            // Position rectstart and rectend to immediately before 
            // and after the desired text.
            Rect rectstart = flowdocument.ContentStart.GetCharacterRect(LogicalDirection.Forward);
            Rect rectend = flowdocument.ContentEnd.GetCharacterRect(LogicalDirection.Forward);

            // The width is the right edge of the end position plus the left and right page padding
            // of the document.
            double dX = rectend.Right + flowdocument.PagePadding.Left + flowdocument.PagePadding.Right;

            // Results under 15 are raised to 50, so the returned width is never below 15.
            if (dX < 15.0)
                dX = 50.0;

            if (result < dX)
                result = dX;

            return result;
        }

        private static string escapeChareter(string text)
        {
            if (text == null)
            {
                return text;
            }

            // 불필요한 문자(vertical tab, tab) 제거. 
            if (text.Contains("\v") || text.Contains("\t"))
            {
                text = text.Replace("\v", "");
                text = text.Replace("\t", "");
            }

            return text;
        }

        /// <summary>
        /// Opens the link's address through Process.Start; any failure is caught and logged
        /// together with the address instead of propagating.
        /// </summary>
        private static void OnUrlClick(object sender, RoutedEventArgs e)
        {
            var uri = "";
            try
            {
                Hyperlink link = (Hyperlink)sender;
                uri = link.Tag.ToString();
                Process.Start(uri);
            }
            catch (Exception ex) { Logger.writeError("RichTextViewer/OnUrlClick url=", uri, " ", ex.Message); }
        }
    }
}
