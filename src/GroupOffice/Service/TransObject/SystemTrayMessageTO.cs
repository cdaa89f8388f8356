/*
 * Carries the title and text of one system-tray notification.
 */
using System;

namespace GroupOffice.Service.TransObject
{
    public class SystemTrayMessageTO
    {
        public String Title {get; set;}
        public String Message { get; set; }
    }
}
