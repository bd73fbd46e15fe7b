using System.Runtime.InteropServices;
using System.Xml;

namespace SELBERO.DTM.DeviceDescription
{
    /// <summary>
    /// One device element of the device list: its id and whether it is active. A missing active
    /// attribute means active.
    /// </summary>
    [ComVisible(false)]
    public class DeviceDescriptor
    {
        internal const string CDEVICEELEMENT = "Device";
        internal const string CID = "id";
        private const string CACTIVE = "active";

        private string m_Id;
        private bool m_Active;

        public DeviceDescriptor(XmlElement deviceelement, string datapath, string id)
        {
            m_Id = id;
            m_Active = deviceelement.GetAttribute(CACTIVE) != "false";
        }

        public string Id
        {
            get { return m_Id; }
        }

        public bool Active
        {
            get { return m_Active; }
        }

        /// <summary>
        /// Writes the device element with the attributes of SaveAttributes.
        /// </summary>
        internal void Save(XmlTextWriter wrt)
        {
            wrt.WriteStartElement(CDEVICEELEMENT);
            SaveAttributes(wrt);
            wrt.WriteEndElement();
        }

        protected virtual bool Dispose(bool disposing)
        {
            return true;
        }

        protected virtual void SaveAttributes(XmlTextWriter wrt)
        {
            wrt.WriteAttributeString(CID, m_Id);
            wrt.WriteAttributeString(CACTIVE, m_Active ? "true" : "false");
        }
    }
}
