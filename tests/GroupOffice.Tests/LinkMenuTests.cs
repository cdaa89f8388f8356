/*
 * Checks how LinkMenuModel.LoadLinkMenu turns server link data into quick-link items. The culture
 * is set to Japanese, so the Japanese name is chosen and an empty one falls back to the install
 * locale's Korean name. Links not marked for quick use are dropped, and the location and
 * system-link strings are read regardless of case. A load with no links leaves the menu hidden.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using GroupOffice.LinkMenu.TransObject;
using GroupOffice.Main.Model;
using Xunit;

namespace GroupOffice.Tests
{
    [Collection("program")]
    public class LinkMenuTests
    {
        [Fact]
        public void LoadLinkMenuKeepsQuickLinksNamedByCultureWithInstallLocaleFallback()
        {
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            // The current culture chooses jpname, and because the thread is shared, the old
            // culture is restored in the finally block.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("ja-JP");
            LinkMenuModel model = new LinkMenuModel();
            try
            {
                // Link 1 keeps its Japanese name; link 2 has an empty jpname and falls back to
                // koname through installLocale "ko"; link 3 has useQuickLink "false" and must not
                // appear.
                model.LoadLinkMenu(new LinkMenuTO()
                {
                    data = new LinkMenuData()
                    {
                        installLocale = "ko",
                        links = new List<LinkMenuDataItem>()
                        {
                            new LinkMenuDataItem() { id = 1, useQuickLink = "true", jpname = "Meeru", koname = "Mail-ko", url = "/app/mail", location = "new", systemLink = "TRUE" },
                            new LinkMenuDataItem() { id = 2, useQuickLink = "TRUE", jpname = "", koname = "Calendar-ko", url = "/app/cal", location = "self", systemLink = "false" },
                            new LinkMenuDataItem() { id = 3, useQuickLink = "false", jpname = "Admin", url = "/admin", location = "exe", systemLink = "false" },
                        }
                    }
                });
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.True(model.IsShow);
            var items = model.GetLinkMenuCollection();
            // Only the two quick links are kept, in their given order.
            Assert.Equal(2, items.Count);
            Assert.Equal("Meeru", items[0].AppName);
            Assert.Equal("Calendar-ko", items[1].AppName);
            Assert.Equal(LinkLocationType.NEW, items[0].LocationType);
            Assert.Equal(LinkLocationType.SELF, items[1].LocationType);
            // "TRUE" and "true" both count as system links, and "false" does not.
            Assert.True(items[0].IsSystemLink());
            Assert.False(items[1].IsSystemLink());
            // The constructor maps the upper-case text "EXE" the same way the load maps the
            // lower-case location.
            Assert.Equal(LinkLocationType.EXE, new LinkMenuItem(3, "Admin", "/admin", "EXE", "", "false", 0, 0).LocationType);

            LinkMenuModel empty = new LinkMenuModel();
            empty.LoadLinkMenu(new LinkMenuTO() { data = new LinkMenuData() { installLocale = "en", links = new List<LinkMenuDataItem>() } });
            // An empty link list leaves IsShow false, so the menu is not shown.
            Assert.False(empty.IsShow);
        }
    }
}
