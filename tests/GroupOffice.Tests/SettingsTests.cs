/*
 * Checks that settings survive a round trip. Values set on the settings window's data context are
 * written through ApplicationConfigData, then read back two ways: from a fresh
 * ApplicationConfigXml and through ApplicationConfigData's own getters. A second test does the
 * same for per-company profile items, whose visible list is filtered by the company's
 * ProfileVisiblePolicy, and for today-mail settings stored as enum names. Both tests change shared
 * static state, which is why they run in the single program collection.
 */
using System.Collections.Generic;
using GroupOffice.Common;
using GroupOffice.Config;
using GroupOffice.Config.Today;
using Xunit;

namespace GroupOffice.Tests
{
    /// <summary>Settings window values, profile items and today settings saved through ApplicationConfigData and read back from config.xml.</summary>
    [Collection("program")]
    public class SettingsTests
    {
        /// <summary>
        /// Each of the 13 setters must raise PropertyChanged. The values are then saved in the OK
        /// button's order and checked twice: on disk and through the config getters.
        /// </summary>
        [Fact]
        public void ConfigurationWindowValuesAreSavedThroughApplicationConfigDataAndReadBack()
        {
            ConfigurationWindowDataContext ctx = new ConfigurationWindowDataContext();
            List<string> changed = new List<string>();
            ctx.PropertyChanged += (sender, e) => changed.Add(e.PropertyName);
            ctx.AutoLogin = true;
            ctx.AutoExecute = false;
            ctx.SavePass = true;
            ctx.AlimPopup = true;
            ctx.AlimSound = false;
            ctx.AlimAutoChatWindow = true;
            ctx.NoteMailAutoOpen = true;
            ctx.MobileAlim = true;
            ctx.DownloadPath = TestEnvironment.DataHome;
            ctx.AwayUse = true;
            ctx.LockMessenger = false;
            ctx.NoteMailWPFChromiumUse = true;
            ctx.HardwareAccel = false;
            // The count of 13 matches the 13 assignments above, so a setter that stops raising
            // PropertyChanged makes this fail.
            Assert.Equal(13, changed.Count);

            // as ConfigurationWindow's OK button saves them (AwayTime's chosen item "10")
            ApplicationConfigData config = ApplicationConfigData.GetConfig();
            config.SetNoteMailAutoOpenFlag(ctx.NoteMailAutoOpen);
            config.SetMobileAlimIdleMin("10");
            config.SetAutoLoginFlag(ctx.AutoLogin);
            config.SetAutoExecuteFlag(ctx.AutoExecute);
            config.SetSavePass(ctx.SavePass);
            config.SetAlimPopupFlag(ctx.AlimPopup);
            config.SetAlimSoundFlag(ctx.AlimSound);
            config.SetAlimAutoChatWindowFlag(ctx.AlimAutoChatWindow);
            config.SetMobileAlimFlag(ctx.MobileAlim);
            config.SetAwayUseFlag(ctx.AwayUse);
            config.SetLockMessengerFlag(ctx.LockMessenger);
            config.SetNoteMailWPFChromiumUse(ctx.NoteMailWPFChromiumUse);
            config.SetDownloadPath(ctx.DownloadPath);
            config.SetHardwareAccel(ctx.HardwareAccel);

            // A fresh ApplicationConfigXml, separate from config, is used so these asserts see
            // what was persisted, not what config may hold in memory.
            ApplicationConfigXml reloaded = new ApplicationConfigXml();
            // Boolean flags are stored as the strings "Y" and "N": true gives "Y" and false gives
            // "N".
            Assert.Equal("Y", reloaded.GetAutoLogin());
            Assert.Equal("N", reloaded.GetAutoExecute());
            Assert.Equal("Y", reloaded.GetSavePass());
            Assert.Equal("Y", reloaded.GetAlimPopup());
            Assert.Equal("N", reloaded.GetAlimSound());
            Assert.Equal("Y", reloaded.GetAlimAutoChatWindow());
            Assert.Equal("Y", reloaded.GetNoteMailAutoOpen());
            // The MobileAlim flag set through SetMobileAlimFlag is read back here under the
            // PcConMobileAlim getter.
            Assert.Equal("Y", reloaded.GetPcConMobileAlim());
            Assert.Equal("10", reloaded.GetMobileAlimIdleMin());
            Assert.Equal(TestEnvironment.DataHome, reloaded.GetDownloadPath());
            Assert.Equal("Y", reloaded.GetAwayUse());
            Assert.Equal("N", reloaded.GetLockMessenger());
            Assert.Equal("Y", reloaded.GetNoteMailWPFChromiumUse());
            Assert.Equal("N", reloaded.GetHardwareAccel());

            // as the window loads them
            ConfigurationWindowDataContext loaded = new ConfigurationWindowDataContext();
            loaded.AutoLogin = config.GetAutoLoginFlag();
            loaded.AutoExecute = config.GetAutoExecuteFlag();
            loaded.SavePass = config.GetSavePass();
            loaded.AlimPopup = config.GetAlimPopupFlag();
            loaded.AlimSound = config.GetAlimSoundFlag();
            // The getter names do not always mirror the setters (GetAutoChatWindowFlag here,
            // IsHardwareAccel below), so each pairing is checked explicitly.
            loaded.AlimAutoChatWindow = config.GetAutoChatWindowFlag();
            loaded.NoteMailAutoOpen = config.GetNoteMailAutoOpenFlag();
            loaded.MobileAlim = config.GetMobileAlimFlag();
            loaded.DownloadPath = config.GetDownloadPath();
            loaded.AwayUse = config.GetAwayUseFlag();
            loaded.LockMessenger = config.GetLockMessengerFlag();
            loaded.NoteMailWPFChromiumUse = config.GetNoteMailWPFChromiumUse();
            loaded.HardwareAccel = config.IsHardwareAccel();
            // The expected values follow the same order as the assignments on the data context
            // before saving, with DownloadPath as the only string.
            Assert.Equal(new object[] { true, false, true, true, false, true, true, true, TestEnvironment.DataHome, true, false, true, false },
                new object[] { loaded.AutoLogin, loaded.AutoExecute, loaded.SavePass, loaded.AlimPopup, loaded.AlimSound, loaded.AlimAutoChatWindow,
                    loaded.NoteMailAutoOpen, loaded.MobileAlim, loaded.DownloadPath, loaded.AwayUse, loaded.LockMessenger, loaded.NoteMailWPFChromiumUse, loaded.HardwareAccel });
            // The idle minutes come back as the string "10", not as a number.
            Assert.Equal("10", config.GetMobileAlimIdleMin());
        }

        /// <summary>
        /// ProfileVisibleItemManager only offers, and only returns, the items the company's policy
        /// allows. Today-mail settings are stored as enum names and read back as enums.
        /// </summary>
        [Fact]
        public void ProfileItemsAndTodaySettingsAreSavedAndReadBack()
        {
            // the company's policy from sign-in (LoginWorker): only the items it allows are offered and count
            ProfileVisiblePolicy policy = ApplicationCommonData.data.GroupCompany.GetCompanyInfo("c2").profileVisiblePolicy;
            // The policy object is taken from shared company data and changed in place, so the
            // manager sees these values directly.
            policy.allowed = true;
            policy.visibleProfileItems = new List<string>() { "email", "mobileNo", "job" };
            // The policy lists email, mobileNo and job, but email is never offered, and the result
            // comes back as job then mobileNo rather than in the policy's order.
            Assert.Equal(new[] { "job", "mobileNo" }, ProfileVisibleItemManager.GetPossibleItems("c2"));
            ProfileVisibleItemManager.SetVisibleItems("c2", new List<string>() { "job", "grade" });
            // SetVisibleItems stores the requested list as given, comma-joined under the company's
            // config entry, including grade, which is not a possible item.
            Assert.Equal("job,grade", new ApplicationConfigXml().GetCompanyConfigInfos().Find(c => c.CompanyId == "c2").ProfileVisibleItems);
            // Reading filters the stored "job,grade" against the possible items, so grade is
            // dropped.
            Assert.Equal(new[] { "job" }, ProfileVisibleItemManager.GetVisibleItems("c2"));
            // only the possible items count; a company without settings has none
            ApplicationConfigData.GetConfig().SetCompanyProfileVisibleItems("c2", "email,mobileNo");
            // Writing "email,mobileNo" straight through ApplicationConfigData gives only mobileNo,
            // because email is not possible for this company.
            Assert.Equal(new[] { "mobileNo" }, ProfileVisibleItemManager.GetVisibleItems("c2"));
            Assert.Empty(ProfileVisibleItemManager.GetVisibleItems("none"));
            // a company that does not allow it: nothing
            policy.allowed = false;
            // With allowed false, both lists are empty even though "email,mobileNo" is still
            // stored for c2.
            Assert.Empty(ProfileVisibleItemManager.GetPossibleItems("c2"));
            Assert.Empty(ProfileVisibleItemManager.GetVisibleItems("c2"));

            ApplicationConfigData config = ApplicationConfigData.GetConfig();
            config.SetTodayMailBox(TodayMailBox.INBOX);
            config.SetTodayMailTerm(TodayMailTerm.WEEK);
            config.SetTodayMailIsRead(TodayMailIsRead.ALL);
            config.SetTodayAutoRefreshFlag(true);
            config.SetTodayAutoRefreshPeriod("30");
            ApplicationConfigXml reloaded = new ApplicationConfigXml();
            // Each enum is stored under its name, so TodayMailBox.INBOX is written as "INBOX".
            Assert.Equal("INBOX", reloaded.GetTodayMailBox());
            Assert.Equal("WEEK", reloaded.GetTodayMailTerm());
            Assert.Equal("ALL", reloaded.GetTodayMailIsRead());
            Assert.Equal("Y", reloaded.GetTodayAutoRefresh());
            Assert.Equal("30", reloaded.GetTodayAutoRefreshPeriod());
            // ApplicationConfigData parses the stored name back into the TodayMailTerm enum value.
            Assert.Equal(TodayMailTerm.WEEK, config.GetTodayMailTerm());
        }
    }
}
