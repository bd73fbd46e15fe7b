/*
 * Ties the release of communication to the IO-Link event unsubscription handled by the
 * communication module.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM.Dtm;
using Jigfdt.Fdt100;

namespace SELBERO.PROTOCOL.IOLINK.Dtm
{
    [ComVisible(true)]
    public abstract class IoLinkDeviceDTM : DeviceDTM, IDtm
    {
        public IoLinkDeviceDTM()
        {
        }

        /// <summary>
        /// Called when the unsubscribe response arrives, to run the base release that the interface
        /// method deferred.
        /// </summary>
        internal void DoPrepareToReleaseCommunication()
        {
            base.PrepareToReleaseCommunication();
        }

        #region FDT Interface Implementation
        bool IDtm.PrepareToReleaseCommunication()
        {
            bool bOk = false;

            if (CommModule is SELBERO.PROTOCOL.IOLINK.Communication.IoLinkDeviceComm)
            {
                bOk = ((SELBERO.PROTOCOL.IOLINK.Communication.IoLinkDeviceComm)CommModule).PrepareToReleaseCommunication();
            }

            // Falls back to the base release when the module is not an IoLinkDeviceComm or no
            // unsubscribe was sent.
            if (!bOk)
            {
                bOk = base.PrepareToReleaseCommunication();
            }

            return bOk;
        }
        #endregion
        
    }
}
