/*
 * Sends this client's online or away presence over XMPP and tracks when it last did so. The
 * parameterless overloads fetch the XmppService from the running App. Every send goes through
 * sendPresence, which stamps the time that checkLastPresenceChange compares against. The status
 * text has the form "online:on" or "away:off", and the part after the colon carries the mobile
 * alert setting that getSmartAlarmOnOffFromStatus reads back.
 */
using System;
using GroupOffice.Service.TransObject;
using GroupOffice.Util;
using GroupOffice.Common;

namespace GroupOffice.Main.Status
{
    class MyStatusManager
    {
        private static MyStatusManager myStatusManager;
        /// <summary>
        /// Static, so the explicit-away flag is shared no matter which instance is asked.
        /// </summary>
        private static bool IsexplicitAway;

        private DateTime lastPresenceChangeTime;

        private MyStatusManager()
        {
            lastPresenceChangeTime = DateTime.Now;
        }


        public static MyStatusManager getInstance()
        {
            if (myStatusManager == null) myStatusManager = new MyStatusManager();
            return myStatusManager;
        }

        ////////////////////////////////////////////////////
        // 공통 
        /////////////////////////////////////////////////////
        public void sendOnlinePresence()
        {
            sendOnlinePresence(getXmppService());
        }

        public void sendOnlinePresence(GroupOffice.Service.XmppService xmpp)
        {
            // ShowType NONE with type available is a plain online presence; the status text
            // carries the alert flag after the colon.
            agsXMPP.protocol.client.Presence p = new agsXMPP.protocol.client.Presence(agsXMPP.protocol.client.ShowType.NONE,"online:" + getSmartAlarmConfig());
            p.Type = agsXMPP.protocol.client.PresenceType.available;
            
            sendPresence(p, xmpp);
        }

        public void sendAwayPresence()
        {
            sendAwayPresence(getXmppService());
        }

        public void sendAwayPresence(GroupOffice.Service.XmppService xmpp)
        {
            agsXMPP.protocol.client.Presence p = new agsXMPP.protocol.client.Presence(agsXMPP.protocol.client.ShowType.away, "away:"+getSmartAlarmConfig());
            p.Type = agsXMPP.protocol.client.PresenceType.available;
            sendPresence(p, xmpp);
        }
        

        private void sendPresence(agsXMPP.protocol.client.Presence p, GroupOffice.Service.XmppService xmpp)
        {
            // The timestamp is taken before sending, so it moves even if the send call throws.
            lastPresenceChangeTime = DateTime.Now;
            xmpp.sendPresence(p);
        }

        private GroupOffice.Service.XmppService getXmppService()
        {
            App app = System.Windows.Application.Current as App;
            return app.GetXmppService();
        }

        //온/오프지 정보를 넘겨준다.
        public static string getSmartAlarmOnOffFromStatus(string status)
        {
            // Example: "away:on" gives "on"; a status without a colon splits into one part and
            // returns the empty string.
            string[] splittedStatus = status.Split(':');
            string smartAlarmOnOff = "";
            if (splittedStatus.Length >= 2)
            {
                smartAlarmOnOff = splittedStatus[1];
            }
            return smartAlarmOnOff;
        }

        //설정된 온/오프를 스트링으로 리턴한다.
        public static string getSmartAlarmConfig()
        {
            if (ApplicationConfigData.GetConfig().GetMobileAlimFlag())
            {
                return "on";
            }
            else
            {
                return "off";
            }
        }

        public void SetExplicitAway(bool b)
        {
            IsexplicitAway = b;
        }

        public bool IsExplicitAway()
        {
            return IsexplicitAway;
        }

        /// <summary>
        /// Only logs when more than 60 minutes have passed since the last send; it sends nothing
        /// itself.
        /// </summary>
        public void checkLastPresenceChange()
        {
            double diffMinutes = (DateTime.Now.Subtract(lastPresenceChangeTime)).TotalMinutes;

            if (diffMinutes > 60)
            {
                Logger.writeInfo("checkLastPresenceChange is over sendPresence diffMinutes=" + diffMinutes);
            }
        }
    }
}
