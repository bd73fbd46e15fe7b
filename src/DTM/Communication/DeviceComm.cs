using System.Runtime.InteropServices;

using SELBERO.DTM.Dtm;

using FDTGenericBaseCs.CW;
using Jigfdt.Fdt100;
using CWBaseDefinitions = CW.Communication.Lib.Base.BaseDefinitions;

namespace SELBERO.DTM.Communication
{
    /// <summary>
    /// Settings of a device communication module.
    /// </summary>
    [ComVisible(false)]
    public class DeviceCommConfiguration
    {
        private bool m_PerformTransactionsOnDisconnect = false;

        /// <summary>
        /// While disconnecting, requests are refused unless this is set.
        /// </summary>
        public bool PerformTransactionsOnDisconnect
        {
            get { return m_PerformTransactionsOnDisconnect; }
            set { m_PerformTransactionsOnDisconnect = value; }
        }
    }

    /// <summary>
    /// Connects a device DTM to the communication channel of its parent and carries its
    /// transactions.
    /// </summary>
    [ComVisible(false)]
    public class DeviceComm : ITransactionCallback
    {
        private string[] m_ProtocolIds;
        private DeviceCommConfiguration m_Configuration = new DeviceCommConfiguration();
        private DeviceDTM m_DTMModule;
        private IFdtCommunication m_Channel;
        private string m_CommunicationReference;
        private bool m_Disconnecting = false;

        public DeviceComm()
            : this(new string[0])
        {
        }
        public DeviceComm(params string[] protocolids)
        {
            m_ProtocolIds = protocolids;
        }

        #region Public Aspects
        public DeviceCommConfiguration Configuration
        {
            get { return m_Configuration; }
        }

        public DeviceDTM DTMModule
        {
            get { return m_DTMModule; }
            internal set { m_DTMModule = value; }
        }

        /// <summary>
        /// Null while not connected.
        /// </summary>
        public string CommunicationReference
        {
            get { return m_CommunicationReference; }
        }

        /// <summary>
        /// Connects with the protocol ids of this module. On success the DTM is online.
        /// OnConnectValidateFinished follows in either case.
        /// </summary>
        public bool Connect(IFdtCommunication channel)
        {
            string commref = channel.ConnectRequest(m_ProtocolIds);
            bool success = commref != null;

            if (success)
            {
                m_Channel = channel;
                m_CommunicationReference = commref;
                m_DTMModule.CurrentState = CWBaseDefinitions.FDT_STATE.StateOnline;
            }
            OnConnectValidateFinished(success);

            return success;
        }

        /// <summary>
        /// Disconnects from the channel; the DTM leaves the online state.
        /// </summary>
        public void Disconnect()
        {
            if (m_Channel != null)
            {
                m_Disconnecting = true;
                m_Channel.DisconnectRequest(m_CommunicationReference);
                m_Channel = null;
                m_CommunicationReference = null;
                m_Disconnecting = false;
            }
            m_DTMModule.CurrentState = CWBaseDefinitions.FDT_STATE.StateOffline;
        }

        /// <summary>
        /// False when not connected, or while disconnecting unless the configuration allows it;
        /// else the channel carries the request and its answer goes to callback.
        /// </summary>
        public bool TransactionRequest(BaseTransactionInfo info, ITransactionCallback callback)
        {
            bool bOk = false;
            if (m_Channel != null && (!m_Disconnecting || m_Configuration.PerformTransactionsOnDisconnect))
            {
                bOk = m_Channel.TransactionRequest(info, callback);
            }
            return bOk;
        }

        public virtual void OnTransactionResponse(BaseTransactionInfo info)
        {
        }
        #endregion

        #region Protected Aspects
        protected virtual void OnConnectValidateFinished(bool success)
        {
        }
        #endregion
    }
}
