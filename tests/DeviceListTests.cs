/*
 * Checks that the device list in DeviceList.xml is read into device descriptors and survives a
 * save. The file is written by hand into one temporary folder, read through IoLinkBaseBo, saved
 * into a second folder and read again, and both reads must give the same descriptors.
 */
using System.IO;
using System.Linq;

using SELBERO.PROTOCOL.IOLINK.BusinessObject;
using SELBERO.PROTOCOL.IOLINK.DeviceDescription;

using Xunit;

namespace Tests
{
    public class DeviceListTests
    {
        /// <summary>
        /// Reads the descriptors of a folder and turns each into
        /// "id:vendor1,vendor2,device1,device2,device3", so that a whole list compares as one
        /// string array.
        /// </summary>
        private static string[] Read(string dir)
        {
            IoLinkBaseBo bo = new IoLinkBaseBo(dir, false);
            return bo.DeviceDescriptors.Cast<IoLinkDeviceDescriptor>()
                     .Select(d => d.Id + ":" + d.IoLinkVendorId1 + "," + d.IoLinkVendorId2 + "," +
                                  d.IoLinkDeviceId1 + "," + d.IoLinkDeviceId2 + "," + d.IoLinkDeviceId3)
                     .ToArray();
        }

        [Fact]
        public void DeviceList_ReadsActiveDevicesWithIdsAndReadsBackAfterSave()
        {
            string dir = Directory.CreateTempSubdirectory().FullName;
            string savedir = Directory.CreateTempSubdirectory().FullName;
            File.WriteAllText(Path.Combine(dir, "DeviceList.xml"),
                "<DeviceList>" +
                "<Device id=\"A\" IOLinkVendorId1=\"1\" IOLinkVendorId2=\"44\" IOLinkDeviceId1=\"18\" IOLinkDeviceId2=\"52\" IOLinkDeviceId3=\"86\" />" +
                "<Device id=\"B\" active=\"false\" IOLinkVendorId1=\"2\" />" +
                "<Device id=\"C\" IOLinkVendorId1=\"0\" IOLinkVendorId2=\"7\" />" +
                "</DeviceList>");

            string[] devices = Read(dir);
            new IoLinkBaseBo(dir, false).DeviceDescriptors.Save(savedir);

            // Device B, marked active="false", is expected to be left out, and the ids that C does
            // not give come back as 0.
            Assert.Equal(new string[] { "A:1,44,18,52,86", "C:0,7,0,0,0" }, devices);
            Assert.Equal(devices, Read(savedir));
            // A zero id is not written.
            Assert.DoesNotContain("IOLinkVendorId1=\"0\"", File.ReadAllText(Path.Combine(savedir, "DeviceList.xml")));
        }
    }
}
