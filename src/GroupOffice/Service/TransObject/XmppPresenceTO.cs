/*
 * Holds one presence change as built by ChatMessageDispatcher: user seq, device resource string,
 * device kind taken from that resource, and status.
 */
using System;

namespace GroupOffice.Service.TransObject
{
    public class XmppPresenceTO
    {
        public String UserSeq
        {
            get;
            set;
        }

        public String DeviceResource
        {
            get;
            set;
        }

        public XmppDeviceType Device
        {
            get;
            set;
        }

        public XmppPresenceType Status
        {
            get;
            set;
        }
    }
}
