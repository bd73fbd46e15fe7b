using System.Collections.Generic;
using System.Text;

using SELBERO.DTM.BusinessObject;
using SELBERO.PROTOCOL.IOLINK.BusinessObject;
using SELBERO.PROTOCOL.IOLINK.Cmds;
using SELBERO.PROTOCOL.IOLINK.Communication;
using SELBERO.PROTOCOL.IOLINK.Dtm;

using CW.Communication.Lib.Iolink;
using Jigfdt.Fdt100;
using StandIn;

namespace Tests
{
    /// <summary>
    /// The frame's side: records what the DTM tells it.
    /// </summary>
    public class TestFrame : IDtmEvents
    {
        public List<string> ErrorMessages = new List<string>();
        public List<bool> SubscribedWhenReleased = new List<bool>();
        public IoLinkMasterStandIn Master;

        public void OnErrorMessage(string message)
        {
            ErrorMessages.Add(message);
        }

        public void OnPreparedToReleaseCommunication()
        {
            SubscribedWhenReleased.Add(Master.Subscribed);
        }
    }

    public class TestComm : IoLinkDeviceComm
    {
        public TestComm(string protocolid)
            : base(protocolid)
        {
        }
    }

    /// <summary>
    /// A process data command as a device DTM writes it: the first byte into its variable.
    /// </summary>
    public class TestProcessDataCmd : IoLinkBaseCmd
    {
        public TestProcessDataCmd(BaseBo bo, enumIOLinkDirection direction, int var)
            : base(bo, direction, var)
        {
        }

        protected override bool SetCmdData(byte iosubindex, byte[] response)
        {
            // Stores the first response byte, as a byte, into object 0 of the command, which the
            // upload test expects to be the object passed as var.
            GetObject(0).Value = response[0];
            return true;
        }
    }

    /// <summary>
    /// A device DTM with one command of each kind, and the master stand-in with its device's data.
    /// </summary>
    public class TestDtm : IoLinkDeviceDTM
    {
        public const int CID_VENDORID = 1;
        public const int CID_BYTE = 20;
        public const int CID_BYTESUB = 21;
        public const int CID_INT = 22;
        public const int CID_LONG = 23;
        public const int CID_STRING = 24;
        public const int CID_FIXSTRING = 25;
        public const int CID_BITS = 30;
        public const int CID_BITSNOSUB = 40;
        public const int CID_BITS16 = 50;
        public const int CID_PDIN = 70;
        public const int CID_PDOUT = 71;
        public const int CID_EVENTS = 80;

        public IoLinkBaseBo Bo;
        public TestComm Comm;
        public TestFrame Frame = new TestFrame();
        public IoLinkMasterStandIn Master = new IoLinkMasterStandIn();

        public TestDtm(bool supportonlinevariables = false, bool onlinedirectwrite = false, string protocolid = IoLinkMasterStandIn.CIOLINKPROTOCOLID)
        {
            Bo = new IoLinkBaseBo(".", supportonlinevariables, onlinedirectwrite);
            // Ten empty objects, ids 1 to 10, for the values that the id parameter command unpacks
            // from the direct parameter page.
            for (int id = CID_VENDORID; id < CID_VENDORID + 10; id++)
            {
                Bo.AddObject(id, "Id" + id, "");
            }
            // Commands are not kept in fields. The tests later reach them through Bo.GetCmd by the
            // id of their first object, as GetCmd(1) does for this one.
            new IoLinkCmdIdParameter(Bo, 0, 1, 2, 3, 4, 5, 6, 7, 8, 9, 10);
            AddParameter(CID_BYTE, 0);
            new IoLinkCmdByte(Bo, 0x40, CID_BYTE);
            AddParameter(CID_BYTESUB, 0);
            new IoLinkCmdByte(Bo, 0x41, 2, CID_BYTESUB);
            AddParameter(CID_INT, 0);
            new IoLinkCmdInt(Bo, 0x42, CID_INT);
            AddParameter(CID_LONG, "0");
            new IoLinkCmdLong(Bo, 0x43, CID_LONG);
            AddParameter(CID_STRING, "");
            new IoLinkCmdString(Bo, 0x44, CID_STRING);
            AddParameter(CID_FIXSTRING, "");
            // The fixed string variant: for it the upload test expects the trailing blanks of "ab
            // " to be dropped, while index 0x44 keeps the blank at the end of "Sensor A ".
            new IoLinkCmdString(Bo, 8, 0x45, CID_FIXSTRING);
            // Makes the sixteen objects 50 to 65 and, in the first eight passes, also 30 to 37 and
            // 40 to 47, all as parameters for the bit commands below.
            for (int bit = 0; bit < 16; bit++)
            {
                AddParameter(CID_BITS16 + bit, 0);
                if (bit < 8)
                {
                    AddParameter(CID_BITS + bit, 0);
                    AddParameter(CID_BITSNOSUB + bit, 0);
                }
            }
            new IoLinkCmdBitEnumerated1Byte(Bo, 0x46, 30, 31, 32, 33, 34, 35, 36, 37);
            new IoLinkCmdBitEnumerated1Byte(Bo, 0x47, 40, 41, 42, 43, 44, 45, 46, 47, false);
            new IoLinkCmdBitEnumerated2Byte(Bo, 0x48, 50, 51, 52, 53, 54, 55, 56, 57, 58, 59, 60, 61, 62, 63, 64, 65);
            // The process data and event objects are added without AddParameter, so they are not
            // in ParameterList.
            Bo.AddObject(CID_PDIN, "PdIn", 0);
            new TestProcessDataCmd(Bo, enumIOLinkDirection.Input, CID_PDIN);
            Bo.AddObject(CID_PDOUT, "PdOut", 0);
            new TestProcessDataCmd(Bo, enumIOLinkDirection.Output, CID_PDOUT);
            Bo.AddObject(CID_EVENTS, "Events", "");

            Comm = new TestComm(protocolid);
            SetModules(Comm, Bo);
            // Frame.Master must be set before any release, because the frame reads
            // Master.Subscribed when the release is reported.
            Events = Frame;
            Frame.Master = Master;

            // Direct parameter page: master cycle 1.0, min cycle 3.6, revision 1.1, input 32 bits
            // with SIO, output 2 bits, vendor 300, device 0x123456.
            Master[0, 0] = new byte[] { 0, 0x0A, 0x64, 0, 0x11, 0xC3, 0x02, 0x01, 0x2C, 0x12, 0x34, 0x56, 0, 0, 0, 0 };
            Master[0x40, 0] = new byte[] { 0x2A };
            Master[0x41, 2] = new byte[] { 7 };
            Master[0x42, 0] = new byte[] { 0x12, 0x34 };
            Master[0x43, 0] = new byte[] { 0x00, 0x01, 0x00, 0x02 };
            Master[0x44, 0] = Encoding.UTF8.GetBytes("Sensor A ");
            Master[0x45, 0] = Encoding.UTF8.GetBytes("ab      ");
            Master[0x46, 0] = new byte[] { 0xA5 };
            Master[0x47, 0] = new byte[] { 0x0F };
            Master[0x48, 0] = new byte[] { 0x81, 0x02 };
            Master.InputData = new byte[] { 0x33 };
            Master.OutputData = new byte[] { 0x44 };
        }

        /// <summary>
        /// An object that the device DTM lists as a parameter, so that direct writes reach it.
        /// </summary>
        private void AddParameter(int id, object value)
        {
            Bo.AddObject(id, "Param" + id, value);
            Bo.ParameterList.Add("Param" + id);
        }

        public bool Connect()
        {
            return Comm.Connect(Master);
        }

        public object Value(int id, CW.Communication.Lib.Base.BaseDefinitions.DATASET dataset = CW.Communication.Lib.Base.BaseDefinitions.DATASET.DS_PARAMETER)
        {
            return Bo.GetObject(dataset, id).Value;
        }
    }
}
