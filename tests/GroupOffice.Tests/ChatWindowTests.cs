using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using agsXMPP;
using agsXMPP.protocol.client;
using GroupOffice.Chat;
using GroupOffice.Chat.Model;
using GroupOffice.Organization.Model;
using GroupOffice.Service;
using GroupOffice.Service.TransObject;
using GroupOffice.Util;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>
    /// The chat window's WPF-free parts (issue 11): the shipped emoticons, presence into UsersInfoMap.
    /// (SendMessageMgt does not load under Mono: its ChatWindow field needs PresentationFramework.)
    /// </summary>
    [Collection("program")]
    public class ChatWindowTests
    {
        [Fact]
        public void ImageLoaderReadsTheShippedThemesAndEveryImageExists()
        {
            List<EmoticonItem> themes = ImageLoader.LoadTheme();
            Assert.True(themes.Count >= 2, "two themes at least");
            Assert.Equal(Enumerable.Range(0, themes.Count), themes.Select(t => t.index));

            XmlDocument xml = new XmlDocument();
            xml.Load(Path.Combine(FileUtil.GetApplicationPath(), "Chat", "Emoticon.xml"));
            foreach (EmoticonItem theme in themes)
            {
                Assert.True(File.Exists(theme.filePath), theme.filePath);

                List<EmoticonItem> emoticons = ImageLoader.LoadEmoticon(theme.index);
                Assert.NotEmpty(emoticons);
                Assert.Equal(xml.DocumentElement.SelectNodes("theme")[theme.index].ChildNodes.Count, emoticons.Count);
                foreach (EmoticonItem emoticon in emoticons)
                {
                    Assert.False(string.IsNullOrEmpty(emoticon.emoticonName));
                    Assert.True(File.Exists(emoticon.filePath), emoticon.filePath);
                }
            }
            // names are what a chat message carries: unique over all themes
            List<string> names = themes.SelectMany(t => ImageLoader.LoadEmoticon(t.index)).Select(e => e.emoticonName).ToList();
            Assert.Equal(names.Count, names.Distinct().Count());
        }
    }
}
