using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml;

namespace SELBERO.DTM.DeviceDescription
{
    /// <summary>
    /// The devices of the device list file in a directory, one descriptor per device element.
    /// </summary>
    [ComVisible(false)]
    public class DeviceDescriptorList : IEnumerable<DeviceDescriptor>
    {
        public const string CDEVICELISTFILE = "DeviceList.xml";
        private const string CDEVICELISTELEMENT = "DeviceList";

        private List<DeviceDescriptor> m_Descriptors = new List<DeviceDescriptor>();

        /// <summary>
        /// Reads the device list in devicelistdir or, when that has none and alternatepath is
        /// given, the one in alternatepath; inactive devices are left out when onlyactive is set.
        /// Without a device list file the list stays empty.
        /// </summary>
        public DeviceDescriptorList(string devicelistdir, string alternatepath, bool onlyactive = true)
        {
            string dir = devicelistdir;
            if (alternatepath != null && !File.Exists(Path.Combine(devicelistdir, CDEVICELISTFILE)))
            {
                dir = alternatepath;
            }

            if (File.Exists(Path.Combine(dir, CDEVICELISTFILE)))
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(Path.Combine(dir, CDEVICELISTFILE));
                foreach (XmlElement element in doc.DocumentElement.GetElementsByTagName(DeviceDescriptor.CDEVICEELEMENT))
                {
                    DeviceDescriptor descriptor = NewDeviceDescriptor(element, dir, element.GetAttribute(DeviceDescriptor.CID));
                    if (descriptor.Active || !onlyactive)
                    {
                        m_Descriptors.Add(descriptor);
                    }
                }
            }
        }

        /// <summary>
        /// Writes the device list file into devicelistdir.
        /// </summary>
        public void Save(string devicelistdir)
        {
            using (XmlTextWriter wrt = new XmlTextWriter(Path.Combine(devicelistdir, CDEVICELISTFILE), Encoding.UTF8))
            {
                wrt.Formatting = Formatting.Indented;
                wrt.WriteStartDocument();
                wrt.WriteStartElement(CDEVICELISTELEMENT);
                foreach (DeviceDescriptor descriptor in m_Descriptors)
                {
                    descriptor.Save(wrt);
                }
                wrt.WriteEndElement();
                wrt.WriteEndDocument();
            }
        }

        public IEnumerator<DeviceDescriptor> GetEnumerator()
        {
            return m_Descriptors.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        protected virtual DeviceDescriptor NewDeviceDescriptor(XmlElement element, string devicelistdir, string id)
        {
            return new DeviceDescriptor(element, devicelistdir, id);
        }
    }
}
