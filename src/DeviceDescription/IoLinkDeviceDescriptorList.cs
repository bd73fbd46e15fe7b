/*
 * Extends device descriptors read from the device list XML with five optional IO-Link identifier
 * bytes, two for the vendor and three for the device. Each byte comes from an attribute of the
 * device element when present and stays 0 otherwise. Saving writes back only non-zero bytes, as
 * decimal text, so a zero value and an absent attribute are treated alike. The list class
 * overrides the descriptor factory so that the descriptors it creates are IoLinkDeviceDescriptor
 * instances.
 */
using System.Xml;

using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.General;

namespace SELBERO.PROTOCOL.IOLINK.DeviceDescription
{
    [System.Runtime.InteropServices.ComVisible(false)]
    public class IoLinkDeviceDescriptor : DeviceDescriptor
    {
        /// <summary>
        /// Attribute names used both when reading the element and when saving it.
        /// </summary>
        const string CIOLINKVENDORID1 = "IOLinkVendorId1";
        const string CIOLINKVENDORID2 = "IOLinkVendorId2";
        const string CIOLINKDEVICEID1 = "IOLinkDeviceId1";
        const string CIOLINKDEVICEID2 = "IOLinkDeviceId2";
        const string CIOLINKDEVICEID3 = "IOLinkDeviceId3";

        private byte m_IoLinkVendorId1 = 0;
        private byte m_IoLinkVendorId2 = 0;
        private byte m_IoLinkDeviceId1 = 0;
        private byte m_IoLinkDeviceId2 = 0;
        private byte m_IoLinkDeviceId3 = 0;

        public IoLinkDeviceDescriptor(
            XmlElement deviceelement,
            string datapath,
            string id)
            : base(deviceelement, datapath, id)
        {
            // Each attribute is checked first, so a missing one leaves its byte at 0; the text
            // formats accepted depend on ToolFunctions.ToByte.
            if (deviceelement.HasAttribute(CIOLINKVENDORID1))
            {
                m_IoLinkVendorId1 = ToolFunctions.ToByte(deviceelement.GetAttribute(CIOLINKVENDORID1));
            }
            if (deviceelement.HasAttribute(CIOLINKVENDORID2))
            {
                m_IoLinkVendorId2 = ToolFunctions.ToByte(deviceelement.GetAttribute(CIOLINKVENDORID2));
            }
            if (deviceelement.HasAttribute(CIOLINKDEVICEID1))
            {
                m_IoLinkDeviceId1 = ToolFunctions.ToByte(deviceelement.GetAttribute(CIOLINKDEVICEID1));
            }
            if (deviceelement.HasAttribute(CIOLINKDEVICEID2))
            {
                m_IoLinkDeviceId2 = ToolFunctions.ToByte(deviceelement.GetAttribute(CIOLINKDEVICEID2));
            }
            if (deviceelement.HasAttribute(CIOLINKDEVICEID3))
            {
                m_IoLinkDeviceId3 = ToolFunctions.ToByte(deviceelement.GetAttribute(CIOLINKDEVICEID3));
            }
        }
        /// <summary>
        /// Returns true without calling the base Dispose.
        /// </summary>
        protected override bool Dispose(bool disposing)
        {
            return true;
        }

        public byte IoLinkVendorId1
        {
            get { return m_IoLinkVendorId1; }
        }
        public byte IoLinkVendorId2
        {
            get { return m_IoLinkVendorId2; }
        }
        public byte IoLinkDeviceId1
        {
            get { return m_IoLinkDeviceId1; }
        }
        public byte IoLinkDeviceId2
        {
            get { return m_IoLinkDeviceId2; }
        }
        public byte IoLinkDeviceId3
        {
            get { return m_IoLinkDeviceId3; }
        }

        /// <summary>
        /// Base attributes are written first; each IO-Link byte follows only when non-zero,
        /// formatted with ToString() in decimal.
        /// </summary>
        protected override void SaveAttributes(XmlTextWriter wrt)
        {
            base.SaveAttributes(wrt);
            if (m_IoLinkVendorId1 > 0)
            {
                wrt.WriteAttributeString(CIOLINKVENDORID1, m_IoLinkVendorId1.ToString());
            }
            if (m_IoLinkVendorId2 > 0)
            {
                wrt.WriteAttributeString(CIOLINKVENDORID2, m_IoLinkVendorId2.ToString());
            }
            if (m_IoLinkDeviceId1 > 0)
            {
                wrt.WriteAttributeString(CIOLINKDEVICEID1, m_IoLinkDeviceId1.ToString());
            }
            if (m_IoLinkDeviceId2 > 0)
            {
                wrt.WriteAttributeString(CIOLINKDEVICEID2, m_IoLinkDeviceId2.ToString());
            }
            if (m_IoLinkDeviceId3 > 0)
            {
                wrt.WriteAttributeString(CIOLINKDEVICEID3, m_IoLinkDeviceId3.ToString());
            }
        }
    }
    [System.Runtime.InteropServices.ComVisible(false)]
    public class IoLinkDeviceDescriptorList : DeviceDescriptorList
    {
        public IoLinkDeviceDescriptorList(string devicelistdir, string alternatepath, bool onlyactive = true)
            : base(devicelistdir, alternatepath, onlyactive)
        {
        }
        /// <summary>
        /// Factory hook: descriptors created through it by the base list carry the extra identifier
        /// bytes.
        /// </summary>
        protected override DeviceDescriptor NewDeviceDescriptor(XmlElement element, string devicelistdir, string id)
        {
            return new IoLinkDeviceDescriptor(element, devicelistdir, id);
        }
    }
}
