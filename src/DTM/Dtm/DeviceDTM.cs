using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Communication;

using Jigfdt.Fdt100;
using CWBaseDefinitions = CW.Communication.Lib.Base.BaseDefinitions;

namespace SELBERO.DTM.Dtm
{
    /// <summary>
    /// Base of a device DTM: it owns the communication module and the business object, and
    /// reports to the frame through Events.
    /// </summary>
    [ComVisible(true)]
    public abstract class DeviceDTM : IDtm
    {
        private DeviceComm m_CommModule;
        private BaseBo m_BusinessObject;
        private IDtmEvents m_Events;
        private CWBaseDefinitions.FDT_STATE m_CurrentState = CWBaseDefinitions.FDT_STATE.StateOffline;

        public DeviceDTM()
        {
        }

        #region Public Aspects
        public DeviceComm CommModule
        {
            get { return m_CommModule; }
        }

        public BaseBo BusinessObject
        {
            get { return m_BusinessObject; }
        }

        /// <summary>
        /// The frame's side, set by the frame.
        /// </summary>
        public IDtmEvents Events
        {
            get { return m_Events; }
            set { m_Events = value; }
        }

        public CWBaseDefinitions.FDT_STATE CurrentState
        {
            get { return m_CurrentState; }
            internal set { m_CurrentState = value; }
        }

        /// <summary>
        /// Disconnects, which leaves the online state, and tells the frame.
        /// </summary>
        public bool PrepareToReleaseCommunication()
        {
            m_CommModule.Disconnect();
            m_Events.OnPreparedToReleaseCommunication();
            return true;
        }
        #endregion

        #region Protected Aspects
        /// <summary>
        /// Attaches the communication module and the business object and makes them know this DTM
        /// and each other.
        /// </summary>
        protected void SetModules(DeviceComm commmodule, BaseBo businessobject)
        {
            m_CommModule = commmodule;
            m_BusinessObject = businessobject;
            commmodule.DTMModule = this;
            businessobject.DTMModule = this;
            businessobject.CommModule = commmodule;
        }
        #endregion
    }
}
