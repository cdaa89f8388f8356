/*
 * Reads the emoticon catalogue from Chat/Emoticon.xml in the application folder. Each theme
 * element under the root becomes one item for the theme list, and each child of a chosen theme
 * becomes one emoticon item. Image paths join an attribute value plus ".png" onto the
 * Chat/Image/emoticon folder. The XML is reloaded on every call.
 */
using System.Collections.Generic;
using System.Xml;
using System.IO;
using GroupOffice.Chat.Model;
using GroupOffice.Util;

namespace GroupOffice.Chat
{
    public static class ImageLoader
    {
        public static List<EmoticonItem> LoadTheme()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // A null XmlResolver stops the loader from fetching external DTDs or entities named in
            // the file.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(FileUtil.GetApplicationPath() + "/Chat/Emoticon.xml");

            XmlElement root = xmlDoc.DocumentElement;

            XmlNodeList list = root.SelectNodes("theme");

            List<EmoticonItem> items = new List<EmoticonItem>();

            int i = 0;

            foreach (XmlNode node in list)
            {
                EmoticonItem item = new EmoticonItem();

	            // Attributes are read by position, not name, so the first attribute of a theme
	            // must be its image base name.
	            item.fileName = node.Attributes[0].Value + ".png";
                FileInfo file = new FileInfo(FileUtil.GetApplicationPath() + "/Chat/Image/emoticon/" + item.fileName);
                item.filePath = file.FullName;
                // The index is the theme's position among theme elements, which LoadEmoticon later
                // uses to find the same theme.
                item.index = i;
                items.Add(item);
                i++;
            }

            return items;
        }

        public static List<EmoticonItem> LoadEmoticon(int themeIndex)
        {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(FileUtil.GetApplicationPath() + "/Chat/Emoticon.xml");

            XmlElement root = xmlDoc.DocumentElement;

            // themeIndex counts theme elements in document order. An out-of-range index makes the
            // node list return null, and reading ChildNodes then throws.
            XmlNodeList list = root.SelectNodes("theme")[themeIndex].ChildNodes;

            List<EmoticonItem> items = new List<EmoticonItem>();


            foreach (XmlNode node in list)
            {
                EmoticonItem item = new EmoticonItem();
                // The first attribute is the emoticon's name and the second its image base name;
                // order in the XML matters.
                item.emoticonName = node.Attributes[0].Value;
	            item.fileName = node.Attributes[1].Value + ".png";
                FileInfo file = new FileInfo(FileUtil.GetApplicationPath() + "\\Chat\\Image\\emoticon\\" + item.fileName);
                item.filePath = file.FullName;
                items.Add(item);
            }

            return items;
        }
    }
}
