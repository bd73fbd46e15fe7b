// A short example: the frame's part and a device DTM author's part around the IO-Link layer, with
// the IO-Link master stand-in of stubs/ in place of a master and a device.
using System;
using System.Text;

using SELBERO.PROTOCOL.IOLINK.BusinessObject;
using SELBERO.PROTOCOL.IOLINK.Cmds;
using SELBERO.PROTOCOL.IOLINK.Communication;
using SELBERO.PROTOCOL.IOLINK.DeviceDescription;
using SELBERO.PROTOCOL.IOLINK.Dtm;

using CW.Communication.Lib.Iolink;
using Jigfdt.Fdt100;
using StandIn;
using DATASET = CW.Communication.Lib.Base.BaseDefinitions.DATASET;

namespace Example
{
    /// <summary>
    /// The frame's side: prints what the DTM tells it.
    /// </summary>
    class ConsoleFrame : IDtmEvents
    {
        public void OnErrorMessage(string message)
        {
            Console.WriteLine("Frame: error message: " + message);
        }

        public void OnPreparedToReleaseCommunication()
        {
            Console.WriteLine("Frame: the DTM is prepared to release the communication");
        }
    }

    class SensorComm : IoLinkDeviceComm
    {
        public SensorComm()
            : base(IoLinkMasterStandIn.CIOLINKPROTOCOLID)
        {
        }
    }

    /// <summary>
    /// The device DTM of a level sensor: its identification, a switch point, a tag, eight logic
    /// bits and its event list.
    /// </summary>
    class SensorDtm : IoLinkDeviceDTM
    {
        /// <summary>
        /// Object ids of the sensor's variables. The identification takes 1 to 10 and the logic
        /// bits take CLOGIC to CLOGIC+7, which is 30 to 37. These ranges stay clear of 20, 21 and
        /// 40, so no id is added twice.
        /// </summary>
        public const int CIDENTIFICATION = 1;
        public const int CSWITCHPOINT = 20;
        public const int CTAG = 21;
        public const int CLOGIC = 30;
        public const int CEVENTS = 40;

        public readonly IoLinkBaseBo Bo;
        public readonly SensorComm Comm;

        public SensorDtm(string datapath)
        {
            string[] idnames = { "VendorId", "VendorIdHex", "DeviceId", "DeviceIdHex", "ProtocolVersion",
                                 "MinCycleTime", "MasterCycleTime", "InputBits", "OutputBits", "SioSupport" };

            Bo = new IoLinkBaseBo(datapath, false, true);
            for (int i = 0; i < idnames.Length; i++)
            {
                Bo.AddObject(CIDENTIFICATION + i, idnames[i], "");
            }
            // IoLinkCmdBitEnumerated1Byte below takes the literals 30 to 37, which are CLOGIC+0 to
            // CLOGIC+7. If CLOGIC changes, those literals must change with it.
            new IoLinkCmdIdParameter(Bo, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10);
            Bo.AddObject(CSWITCHPOINT, "SwitchPoint", 0);
            new IoLinkCmdInt(Bo, 0x3C, CSWITCHPOINT);
            Bo.AddObject(CTAG, "Tag", "");
            new IoLinkCmdString(Bo, 16, 0x18, CTAG);
            // Only the logic bits are written to the device as soon as they are edited.
            for (int bit = 0; bit < 8; bit++)
            {
                Bo.AddObject(CLOGIC + bit, "Logic" + bit, 0);
                Bo.ParameterList.Add("Logic" + bit);
            }
            new IoLinkCmdBitEnumerated1Byte(Bo, 0x3D, 30, 31, 32, 33, 34, 35, 36, 37);
            Bo.AddObject(CEVENTS, "Events", "");

            Comm = new SensorComm();
            SetModules(Comm, Bo);
            // The event list goes into the parameter-dataset object CEVENTS. Main later prints it
            // through Value(CEVENTS).
            Comm.SetEventListVariable(Bo.GetObject(DATASET.DS_PARAMETER, CEVENTS));
        }

        /// <summary>
        /// Reads from the parameter dataset only. Ids 11 to 19 are never added, so Main checks
        /// GetObject for null before calling this in its identification loop.
        /// </summary>
        public object Value(int id)
        {
            return Bo.GetObject(DATASET.DS_PARAMETER, id).Value;
        }
    }

    static class Program
    {
        /// <summary>
        /// BitConverter joins the bytes with dashes, so { 0x01, 0xF4 } prints as "01-F4". Null
        /// prints as "nothing", for an address the master holds no data at.
        /// </summary>
        static string Hex(byte[] data)
        {
            return data == null ? "nothing" : BitConverter.ToString(data);
        }

        static void Main()
        {
            // The device behind the master: its direct parameter page, switch point 500, tag,
            // logic bits 0 and 2, and one event that is already there.
            IoLinkMasterStandIn master = new IoLinkMasterStandIn();
            // The master is indexed by index and subindex, as Main's own output for 0x3D subindex
            // 2 names them.
            master[0, 0] = new byte[] { 0, 0x0A, 0x64, 0, 0x11, 0xC3, 0x02, 0x01, 0x2C, 0x12, 0x34, 0x56, 0, 0, 0, 0 };
            // Big-endian, high byte first: 0x01 * 256 + 0xF4 = 256 + 244 = 500.
            master[0x3C, 0] = new byte[] { 0x01, 0xF4 };
            master[0x18, 0] = Encoding.UTF8.GetBytes("Tank 1          ");
            // 0x05 is binary 00000101, so bits 0 and 2 are set.
            master[0x3D, 0] = new byte[] { 0x05 };
            // This event is queued before the DTM connects.
            master.RaiseEvent(new IoLinkEventData(0xE4, 0x8C10));

            SensorDtm dtm = new SensorDtm(AppContext.BaseDirectory);
            // Set before the release at the end, because the release reports to the frame through
            // Events.
            dtm.Events = new ConsoleFrame();
            dtm.Comm.IoLinkEventListChanged += (sender, e) => Console.WriteLine("Events: " + e.EventList.Count + " new");

            // Concatenation runs left to right, so CurrentState is read after Connect has run.
            Console.WriteLine("Connect: " + dtm.Comm.Connect(master) + ", state " + dtm.CurrentState);

            Console.WriteLine("Upload: " + dtm.Bo.Upload());
            // Walks ids 1 to 21, which covers the identification, the switch point and the tag.
            // The ids in between that were never added are skipped by the null check.
            for (int id = SensorDtm.CIDENTIFICATION; id <= SensorDtm.CTAG; id++)
            {
                if (dtm.Bo.GetObject(DATASET.DS_PARAMETER, id) != null)
                {
                    Console.WriteLine("  " + dtm.Bo.GetObject(DATASET.DS_PARAMETER, id).Name + " = " + dtm.Value(id));
                }
            }
            Console.Write("  Logic bits 0..7 =");
            for (int bit = 0; bit < 8; bit++)
            {
                Console.Write(" " + dtm.Value(SensorDtm.CLOGIC + bit));
            }
            Console.WriteLine();

            // Logic1 is in ParameterList, so this edit reaches the device without a Download.
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, SensorDtm.CLOGIC + 1, 1);
            Console.WriteLine("Direct write of Logic1: the device received " + Hex(master[0x3D, 2]) + " at index 0x3D subindex 2");

            // The switch point and the tag are not in ParameterList. They reach the device only
            // through the Download below. For reference, 750 is 0x02EE.
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, SensorDtm.CSWITCHPOINT, 750);
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, SensorDtm.CTAG, "Tank 2");
            Console.WriteLine("Download: " + dtm.Bo.Download());
            Console.WriteLine("  switch point: " + Hex(master[0x3C, 0]));
            Console.WriteLine("  tag:          " + Hex(master[0x18, 0]));
            Console.WriteLine("  logic bits:   " + Hex(master[0x3D, 0]));

            // This event is raised while connected. The IoLinkEventListChanged handler prints how
            // many events are new.
            master.RaiseEvent(new IoLinkEventData(0xF4, 0x1800));
            Console.Write("Event list:\n" + dtm.Value(SensorDtm.CEVENTS));

            Console.WriteLine("Device list:");
            foreach (IoLinkDeviceDescriptor device in dtm.Bo.DeviceDescriptors)
            {
                Console.WriteLine("  " + device.Id + ": vendor " + device.IoLinkVendorId1 + "," + device.IoLinkVendorId2 +
                                  " device " + device.IoLinkDeviceId1 + "," + device.IoLinkDeviceId2 + "," + device.IoLinkDeviceId3);
            }

            // The cast calls the IDtm member. The state is printed after the release has run.
            Console.WriteLine("Release: " + ((IDtm)dtm).PrepareToReleaseCommunication() + ", state " + dtm.CurrentState);
        }
    }
}
