// Stand-in for an IO-Link master with one device behind it: not a master and not a device. It
// offers the communication channel and answers every request before the request call returns,
// from the data that its caller gives it: ISDU data per index and subindex, the process data and
// the pending events.
using System;
using System.Collections.Generic;

using FDTGenericBaseCs.CW;
using CW.Communication.Lib.Iolink;
using Jigfdt.Fdt100;

namespace StandIn
{
    public class IoLinkMasterStandIn : IFdtCommunication
    {
        /// <summary>
        /// The only protocol id that Connect accepts.
        /// </summary>
        public const string CIOLINKPROTOCOLID = "IO-Link";

        /// <summary>
        /// Error code and additional code of the answer to a read of an unknown index.
        /// </summary>
        public const byte CERRORCODE_UNKNOWNINDEX = 0x80;
        public const byte CADDITIONALCODE_UNKNOWNINDEX = 0x11;

        private Dictionary<Tuple<ushort, ushort>, byte[]> m_IsduData = new Dictionary<Tuple<ushort, ushort>, byte[]>();
        private List<IoLinkEventData> m_PendingEvents = new List<IoLinkEventData>();
        private byte[] m_InputData = new byte[0];
        private byte[] m_OutputData = new byte[0];
        private int m_Connections = 0;
        private string m_CommunicationReference;
        private ITransactionCallback m_Subscriber;
        private bool m_Unplugged = false;

        #region Device data
        /// <summary>
        /// The device's data at an index and subindex; writes land here too.
        /// </summary>
        public byte[] this[ushort index, ushort subindex]
        {
            get
            {
                byte[] data = null;
                m_IsduData.TryGetValue(Tuple.Create(index, subindex), out data);
                return data;
            }
            set { m_IsduData[Tuple.Create(index, subindex)] = value; }
        }

        public byte[] InputData
        {
            get { return m_InputData; }
            set { m_InputData = value; }
        }

        public byte[] OutputData
        {
            get { return m_OutputData; }
            set { m_OutputData = value; }
        }

        /// <summary>
        /// When set, every answer carries a communication error.
        /// </summary>
        public bool Unplugged
        {
            get { return m_Unplugged; }
            set { m_Unplugged = value; }
        }

        public bool Subscribed
        {
            get { return m_Subscriber != null; }
        }

        /// <summary>
        /// The event becomes pending; while someone is subscribed, the pending events are pushed to
        /// it at once as an appeared-events answer.
        /// </summary>
        public void RaiseEvent(IoLinkEventData eventdata)
        {
            m_PendingEvents.Add(eventdata);
            if (m_Subscriber != null)
            {
                IOLinkAppearedEventsRequestInfo info = IOLinkAppearedEventsRequestInfo.MakeTransaction(m_CommunicationReference);
                Answer(info, m_Subscriber);
                m_Subscriber.OnTransactionResponse(info);
            }
        }
        #endregion

        #region IFdtCommunication
        public string ConnectRequest(string[] protocolids)
        {
            string commref = null;
            if (m_CommunicationReference == null && Array.IndexOf(protocolids, CIOLINKPROTOCOLID) >= 0)
            {
                m_Connections++;
                m_CommunicationReference = "IoLinkMasterPort1/" + m_Connections;
                commref = m_CommunicationReference;
            }
            return commref;
        }

        public bool TransactionRequest(BaseTransactionInfo info, ITransactionCallback callback)
        {
            bool accepted = m_CommunicationReference != null && info.CommunicationReference == m_CommunicationReference;
            if (accepted)
            {
                if (m_Unplugged)
                {
                    info.CommError = enumCommError.CommErrorNoDevice;
                }
                else
                {
                    Answer(info, callback);
                }
                callback.OnTransactionResponse(info);
            }
            return accepted;
        }

        public void DisconnectRequest(string commref)
        {
            if (commref == m_CommunicationReference)
            {
                m_CommunicationReference = null;
                m_Subscriber = null;
            }
        }
        #endregion

        private void Answer(BaseTransactionInfo info, ITransactionCallback callback)
        {
            if (info is IOLinkReadTransactionInfo)
            {
                IOLinkReadTransactionInfo read = (IOLinkReadTransactionInfo)info;
                read.DataResponse = this[read.ReadIndex, read.ReadSubIndex];
                if (read.DataResponse == null)
                {
                    read.IoLinkErrorCode = CERRORCODE_UNKNOWNINDEX;
                    read.IoLinkAdditionalCode = CADDITIONALCODE_UNKNOWNINDEX;
                }
            }
            else if (info is IOLinkReadProcessDataInfo)
            {
                IOLinkReadProcessDataInfo read = (IOLinkReadProcessDataInfo)info;
                read.DataResponse = read.IoLinkDirection == enumIOLinkDirection.Input ? m_InputData : m_OutputData;
            }
            else if (info is IOLinkWriteTransactionInfo)
            {
                IOLinkWriteTransactionInfo write = (IOLinkWriteTransactionInfo)info;
                this[write.WriteIndex, write.WriteSubIndex] = write.DataRequest;
            }
            else if (info is IOLinkWriteOutputProcessDataInfo)
            {
                m_OutputData = ((IOLinkWriteOutputProcessDataInfo)info).DataRequest;
            }
            else if (info is IOLinkSubscribeRequestInfo)
            {
                m_Subscriber = callback;
            }
            else if (info is IOLinkUnsubscribeRequestInfo)
            {
                m_Subscriber = null;
            }
            else if (info is IOLinkAppearedEventsRequestInfo)
            {
                ((IOLinkAppearedEventsRequestInfo)info).EventList.AddRange(m_PendingEvents);
                m_PendingEvents.Clear();
            }
        }
    }
}
