/*
 * Carries one batch of added events to IoLinkEventListChanged handlers as a read-only collection.
 */
using System;
using System.Collections.ObjectModel;
using CW.Communication.Lib.Iolink;

namespace SELBERO.PROTOCOL.IOLINK.Events
{
    public class EventArgsIoLinkEventData : EventArgs
    {
        public readonly ReadOnlyCollection<IoLinkEventData> EventList;
        public EventArgsIoLinkEventData(ReadOnlyCollection<IoLinkEventData> eventlist)
        {
            this.EventList = eventlist;
        }
    }
}
