/*
 * Keeps a device's list of IO-Link events in one text variable while connected. After a successful
 * connection check it subscribes asynchronously; a successful subscribe response requests the
 * appeared events, and that response appends them, rewrites the variable and raises
 * IoLinkEventListChanged with the new events only. Releasing sends an unsubscribe whose response
 * hands control back to the device DTM to finish the release. One lock guards the list and the
 * variable, which response callbacks and public calls share.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Text;
using System.Runtime.InteropServices;

using SELBERO.DTM.Communication;
using SELBERO.PROTOCOL.IOLINK.Events;

using FDTGenericBaseCs.CW;
using CW.Communication.Lib.Iolink;

namespace SELBERO.PROTOCOL.IOLINK.Communication
{
    [ComVisible(false)]
    public abstract class IoLinkDeviceComm : DeviceComm
    {
        private string m_EventInvokeId = "";
        /// <summary>
        /// Null until the first successful connection with an event variable set; replaced, not
        /// cleared, on reconnect and by ClearEventList.
        /// </summary>
        private List<IoLinkEventData> m_EventList;
        private CWGenericDataType m_EventVariable;
        private object m_LockObject = new object();

        public event EventHandler<EventArgsIoLinkEventData> IoLinkEventListChanged;

        public IoLinkDeviceComm()
        {
            this.Configuration.PerformTransactionsOnDisconnect = true;
        }
        public IoLinkDeviceComm(params string[] supportedprotocolids)
            : base(supportedprotocolids)
        {
            this.Configuration.PerformTransactionsOnDisconnect = true;
        }

        private void SaveEvents(ArrayList list)
        {
            StringBuilder sb_event = new StringBuilder();
            List<IoLinkEventData> new_eventlist = new List<IoLinkEventData>();

            lock (m_LockObject)
            {
                IoLinkEventData cItem = null;
                for (int nInd = 0; nInd < list.Count; nInd++)
                {
                    cItem = list[nInd] as IoLinkEventData;
                    m_EventList.Add(cItem);
                    new_eventlist.Add(cItem);
                }

                // The whole accumulated list is rewritten each time, one serialized event per
                // line, each followed by a newline.
                for (int nInd = 0; nInd < m_EventList.Count; nInd++)
                {
                    cItem = m_EventList[nInd];
                    sb_event.Append(cItem.Serialize());
                    sb_event.Append("\n");
                }

                // Written under the lock, so a clear or a later list cannot be overwritten by
                // this older text.
                if (m_EventVariable != null)
                {
                    m_EventVariable.Value = sb_event.ToString();
                }
            }

            // Raised after leaving the lock, so handlers run without holding it; they receive only
            // this batch, not the full list.
            OnIoLinkEventListChanged(new EventArgsIoLinkEventData(new_eventlist.AsReadOnly()));
        }

        protected override void OnConnectValidateFinished(bool success)
        {
            base.OnConnectValidateFinished(success);

            IOLinkSubscribeRequestInfo   cCommand = null;
            lock (m_LockObject)
            {
                // Subscribing happens only when an event variable exists, so without one no event
                // traffic is started.
                if (success && m_EventVariable != null)
                {
                    m_EventList = new List<IoLinkEventData>();

                    cCommand = IOLinkSubscribeRequestInfo.MakeTransaction(CommunicationReference);
                    m_EventInvokeId = cCommand.InvokeID;
                }
            }

            if (cCommand != null)
            {
                TransactionRequest(cCommand, this);	// asynch transaction
            }
        }
        /// <summary>
        /// Returns false when no event variable exists, letting the DTM fall back to the base
        /// release at once; true means the release finishes later, when the unsubscribe response
        /// arrives.
        /// </summary>
        internal bool PrepareToReleaseCommunication()
        {
            bool bOk = false;

            if (m_EventVariable != null)
            {
                IOLinkUnsubscribeRequestInfo cCommand = IOLinkUnsubscribeRequestInfo.MakeTransaction(CommunicationReference);
                bOk = TransactionRequest(cCommand, this);
            }

            return bOk;
        }

        #region Public Aspects
        #region Public Aspects concerning variable type
        public bool SetEventListVariable(CWGenericDataType eventvar)
        {
            bool bOk = false;
            lock (m_LockObject)
            {
                // Only the first non-null variable is accepted; later calls return false and keep
                // the original.
                if ((eventvar != null) && (m_EventVariable == null))
                {
                    m_EventVariable = eventvar;
                    bOk = true;
                }
            }

            return bOk;
        }
        #endregion
        #region Public Aspects concerning SCP events
        /// <summary>
        /// Empties the list and the variable without raising IoLinkEventListChanged.
        /// </summary>
        public void ClearEventList()
        {
            lock (m_LockObject)
            {
                m_EventList = new List<IoLinkEventData>();

                if (m_EventVariable != null)
                {
                    m_EventVariable.Value = "";
                }
            }
        }
        #endregion
        #endregion

        #region Protected Aspects
        #region Protected Aspects concerning variable type
        protected void OnIoLinkEventListChanged(EventArgsIoLinkEventData e)
        {
            if (IoLinkEventListChanged != null)
            {
                IoLinkEventListChanged(this, e);
            }
        }
        #endregion
        #endregion

        #region Public Aspects Concerning Communication
        public override void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
            if (TInfo is IOLinkSubscribeRequestInfo)
            {
                // A failed subscribe ends the chain: no events are requested.
                if (TInfo.CommError == enumCommError.CommErrorIsOk)
                {
                    TransactionRequest(IOLinkAppearedEventsRequestInfo.MakeTransaction(CommunicationReference), this);
                }
            }
            else if (TInfo is IOLinkAppearedEventsRequestInfo)
            {
                IOLinkAppearedEventsRequestInfo cInfo = TInfo as IOLinkAppearedEventsRequestInfo;
                SaveEvents(cInfo.EventList);
            }
            else if (TInfo is IOLinkUnsubscribeRequestInfo)
            {
                // The release is completed whatever the unsubscribe result; the cast requires the
                // owning module to be an IoLinkDeviceDTM.
                Dtm.IoLinkDeviceDTM cdevice = (SELBERO.PROTOCOL.IOLINK.Dtm.IoLinkDeviceDTM)DTMModule;
                cdevice.DoPrepareToReleaseCommunication();
            }
        }
        #endregion
    }
}
