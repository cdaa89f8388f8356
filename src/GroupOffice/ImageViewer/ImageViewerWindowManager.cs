/*
 * Reuses one image viewer per owner tag by writing a name built from that tag into each viewer's
 * Tag and searching the application's open windows for it. A match gets the new list and selection
 * and is restored and brought forward; otherwise a new viewer is created, tagged, shown and
 * activated.
 */
using System.Collections.Generic;
using System.Windows;

using GroupOffice.Define;
using GroupOffice.ImageViewer.Entity;

namespace GroupOffice.ImageViewer
{
    /// <summary>
    /// 이미지 뷰어 창: 부르는 창 (ownerTag) 마다 하나, 열려 있으면 목록을 바꾸고 활성화
    /// </summary>
    public class ImageViewerWindowManager
    {
        public static string GetImageViewerWindowUniqueName(string ownerTag)
        {
            return "IVW-" + ownerTag;
        }

        public void ShowImageViewerWindow(Window parent, List<ImageViewerItem> items, int selectedIndex, ChatType chatType, string ownerTag, string title, string chatUserSeq)
        {
            string uniqueName = GetImageViewerWindowUniqueName(ownerTag);
            foreach (Window w in Application.Current.Windows)
            {
                if (w.Tag != null && w.Tag.ToString().Equals(uniqueName))
                {
                    // Any window holding this Tag name is taken to be an image viewer.
                    ImageViewerWindow opened = (ImageViewerWindow)w;
                    opened.SetItems(items, selectedIndex);
                    opened.WindowState = WindowState.Normal;
                    opened.Activate();
                    return;
                }
            }

            ImageViewerWindow viewer = new ImageViewerWindow(parent, items, selectedIndex, title);
            viewer.Tag = uniqueName;
            viewer.Show();
            viewer.Activate();
        }
    }
}
