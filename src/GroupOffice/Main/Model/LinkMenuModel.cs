/*
 * Builds the quick-link menu from a server transfer object. LoadLinkMenu walks the returned links
 * and keeps only those flagged for quick link. For each one it resolves a display name for the
 * current culture through GetAppName and appends a LinkMenuItem to an observable collection that a
 * view can bind to. LinkMenuItem converts the raw location and system-link strings into a
 * LinkLocationType and a bool when it is constructed. IsShow becomes true only inside
 * LoadLinkMenu, once at least one item was added; IsLoadFail is a plain flag that this class never
 * sets.
 */
using System;
using System.Collections.ObjectModel;
using GroupOffice.Util;
using GroupOffice.LinkMenu.TransObject;
using GroupOffice.Common.Server;

namespace GroupOffice.Main.Model
{
    public class LinkMenuModel
    {
        /// <summary>
        /// Becomes true after a load that added at least one item; LoadLinkMenu never sets it back
        /// to false.
        /// </summary>
        private bool show;
        private bool isLoadFail;
        /// <summary>
        /// Observable, so a bound view sees each Add; GetLinkMenuCollection returns this same
        /// instance, so changes made through it affect the menu.
        /// </summary>
        private ObservableCollection<LinkMenuItem> items;

        public LinkMenuModel()
        {
            items = new ObservableCollection<LinkMenuItem>();
        }

        public void AddLinkMenuItem(int linkid, string appName, string url, string location, string linkimgurl, string systemLink, int popupWidth, int popupHeight)
        {
            items.Add(new LinkMenuItem(linkid, appName, url, location, linkimgurl, systemLink, popupWidth, popupHeight));
        }

        public ObservableCollection<LinkMenuItem> GetLinkMenuCollection()
        {
            return items;
        }

        public bool IsShow
        {
            get { return show; }
            set { show = value; }
        }

        public bool IsLoadFail
        {
            get { return isLoadFail; }
            set { isLoadFail = value; }
        }

        public void LoadLinkMenu(GroupOffice.LinkMenu.TransObject.LinkMenuTO lmto)
        {
            int linkCount = 0;
            // Items are appended to whatever the collection already holds; nothing here clears it,
            // so loading twice keeps the earlier entries.
            foreach (GroupOffice.LinkMenu.TransObject.LinkMenuDataItem lmdi in lmto.data.links)
            {
                // The flag is compared case-insensitively, so "true" and "True" both pass; any
                // other text skips the link.
                if (lmdi.useQuickLink.ToUpper().Equals("TRUE"))
                {
                    // Links without an attachment get an empty image URL; with one, the thumbnail
                    // path is appended to the default server URL.
                    string linkImgUrl = "";
                    if (lmdi.attach != null)
                    {
                        linkImgUrl = UrlManager.getDefaultServerURL() + lmdi.attach.thumbLarge;
                    }
                    Logger.writeDebug("LinkMenuModel/LoadLinkMenu id=" + lmdi.id + ", appName" + GetAppName(lmdi, lmto.data.installLocale) + ", url=" + lmdi.url + ", location=" + lmdi.location+",linkimgurl="+linkImgUrl);
                    AddLinkMenuItem(lmdi.id, GetAppName(lmdi, lmto.data.installLocale), lmdi.url, lmdi.location, linkImgUrl, lmdi.systemLink,lmdi.popupWidth,lmdi.popupHeight);
                    linkCount++;
                }
            }
            // With no quick links, show keeps its previous value rather than being cleared.
            if (linkCount > 0)
            {
                show = true;
            }
            
        }

        /// <summary>
        /// Picks the name field matching the current culture, or English for any other culture,
        /// then falls back by install language when that field is null or empty. Example: with
        /// culture en-US, an empty enname and installLang "ko", it returns koname; with installLang
        /// "fr", the empty enname is returned unchanged.
        /// </summary>
        public string GetAppName(GroupOffice.LinkMenu.TransObject.LinkMenuDataItem lmdi, string installLang)
        {
            string result;
            string currentCulture = System.Globalization.CultureInfo.CurrentCulture.Name;
            if (LocaleUtil.isLocaleKorean(currentCulture))
            { 
                result = lmdi.koname; 
            }
            else if (LocaleUtil.isLocaleJapnese(currentCulture))
            {
                result = lmdi.jpname;
            }
            else if (LocaleUtil.isLocaleSimplifiedChinese(currentCulture))
            {
                result = lmdi.zhcnname;
            }
            else if (LocaleUtil.isLocaleTraditionalChinese(currentCulture))
            {
                result = lmdi.zhtwname;
            }
            else if (LocaleUtil.isLocaleVietnamese(currentCulture))
            {
                result = lmdi.viname;
            }
            else
            {
                result = lmdi.enname;
            }

            // Only "ko" and "ja" have a fallback; other install languages leave result null or
            // empty.
            if (result == null || result.Equals(""))
            {
                if (installLang.Equals("ko"))
                {
                    result = lmdi.koname;
                }
                else if (installLang.Equals("ja"))
                {
                    result = lmdi.jpname;
                }
            }

            return result;
        }
    }

    /// <summary>
    /// One menu entry; the location and system-link strings are normalised once in the constructor
    /// and kept only in their parsed form.
    /// </summary>
    public class LinkMenuItem
    {
        private LinkLocationType locationType;
        private bool systemLink;

        public LinkMenuItem(int linkid, string appName, string url, string location, string linkimgurl, string systemLink, int popupWidth, int popupHeight)
        {
            this.LinkId = linkid;
            this.AppName = appName;
            this.Url = url;
            this.SetLocationType(location);
            this.SetSystemLink(systemLink);
            this.LinkImgUrl = linkimgurl;
            this.PopupWidth = popupWidth;
            this.PopupHeight = popupHeight;
        }

        public int LinkId { get; set; }
        public string AppName { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// Shortens names longer than five characters for the menu, e.g. "Calendar" (8) gives
        /// "Calen..." while "Mail" is returned as is.
        /// </summary>
        public string DisplayAppName
        {
            get
            {
                if (this.AppName.Length > 5)
                {
                    return this.AppName.Substring(0, 5) + "...";
                }
                else
                {
                    return this.AppName;
                }
            }
        }
        public int PopupWidth { get; set; }
        public int PopupHeight { get; set; }

        /// <summary>
        /// Case-insensitive: "new" maps to NEW, "exe" to EXE, and every other value falls to SELF.
        /// </summary>
        public void SetLocationType(string type)
        {
            if (type.ToUpper().Equals("NEW"))
            {
                locationType = LinkLocationType.NEW;
            }
            else if (type.ToUpper().Equals("EXE"))
            {
                locationType = LinkLocationType.EXE;
            }
            else
            {
                locationType = LinkLocationType.SELF;
            }
        }

        public LinkLocationType LocationType
        {
            get
            {
                return locationType;
            }
        }

        public string LinkImgUrl { get; set; }
        

        public bool IsSystemLink()
        {
            return systemLink;
        }

        /// <summary>
        /// Only a case-insensitive "TRUE" sets the flag; any other text clears it.
        /// </summary>
        public void SetSystemLink(string systemLink)
        {
            if (systemLink.ToUpper().Equals("TRUE"))
            {
                this.systemLink = true;
            }
            else
            {
                this.systemLink = false;
            }
        }
        
    }
}
