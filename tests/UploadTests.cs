using CW.Communication.Lib.Iolink;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Upload from a connected DTM, the unpacking of each command, and the error report.
    /// </summary>
    public class UploadTests
    {
        [Fact]
        public void Upload_UnpacksEveryCommandIntoParameterDataset()
        {
            TestDtm dtm = new TestDtm();
            Assert.True(dtm.Connect());

            Assert.True(dtm.Bo.Upload());

            Assert.Equal((byte)0x2A, dtm.Value(TestDtm.CID_BYTE));
            // Keyed with its subindex: found by the second lookup.
            Assert.Equal((byte)7, dtm.Value(TestDtm.CID_BYTESUB));
            // 0x12, 0x34 read high byte first gives 0x1234 = 4660; the four bytes 00 01 00 02 give
            // 65536 + 2 = 65538, kept as a string.
            Assert.Equal(0x1234, dtm.Value(TestDtm.CID_INT));
            Assert.Equal("65538", dtm.Value(TestDtm.CID_LONG));
            Assert.Equal("Sensor A ", dtm.Value(TestDtm.CID_STRING));
            Assert.Equal("ab", dtm.Value(TestDtm.CID_FIXSTRING));
            Assert.Equal((byte)0x33, dtm.Value(TestDtm.CID_PDIN));
            Assert.Equal((byte)0x44, dtm.Value(TestDtm.CID_PDOUT));
            // The application dataset keeps its starting 0, so the upload fills the parameter
            // dataset only.
            Assert.Equal(0, dtm.Value(TestDtm.CID_INT, CW.Communication.Lib.Base.BaseDefinitions.DATASET.DS_APPLICATION));
            Assert.Empty(dtm.Frame.ErrorMessages);
        }

        [Fact]
        public void IdParameter_UnpacksDirectParameterPage()
        {
            TestDtm dtm = new TestDtm();
            dtm.Connect();

            dtm.Bo.Upload();

            // The ten objects hold the vendor id 300 in decimal and then hex (0x012C), and the
            // device id in decimal and then hex (0x123456 = 1193046). Then come the revision,
            // minimum cycle, master cycle, input and output widths, and last a byte.
            Assert.Equal(new object[] { "300", "0x012C", "1193046", "0x123456", "1.1", "3.6", "1.0", "32", "2", (byte)1 },
                         new object[] { dtm.Value(1), dtm.Value(2), dtm.Value(3), dtm.Value(4), dtm.Value(5),
                                        dtm.Value(6), dtm.Value(7), dtm.Value(8), dtm.Value(9), dtm.Value(10) });
            // An output width in bytes (bit 7 set): 0x81 gives 16 bits, and the decode reports success.
            IOLinkReadTransactionInfo read = IOLinkReadTransactionInfo.MakeReadTransaction(dtm.Comm.CommunicationReference, 0, 0);
            read.DataResponse = new byte[] { 0, 0x0A, 0x64, 0, 0x11, 0xC3, 0x81, 0x01, 0x2C, 0x12, 0x34, 0x56, 0, 0, 0, 0 };
            Assert.True(dtm.Bo.GetCmd(1).OnReadTransactionResponse(read));
            Assert.Equal("16", dtm.Value(9));
        }

        [Fact]
        public void BitCommands_UnpackBit0FirstAndLowByteLast()
        {
            TestDtm dtm = new TestDtm();
            dtm.Connect();

            dtm.Bo.Upload();

            // 0xA5 = 1010 0101
            byte[] expected1 = { 1, 0, 1, 0, 0, 1, 0, 1 };
            for (int bit = 0; bit < 8; bit++)
            {
                Assert.Equal(expected1[bit], dtm.Value(TestDtm.CID_BITS + bit));
            }
            // 0x81, 0x02: bit 1 from the second byte, bits 8 and 15 from the first.
            for (int bit = 0; bit < 16; bit++)
            {
                Assert.Equal((byte)(bit == 1 || bit == 8 || bit == 15 ? 1 : 0), dtm.Value(TestDtm.CID_BITS16 + bit));
            }
            IOLinkReadTransactionInfo read = IOLinkReadTransactionInfo.MakeReadTransaction(dtm.Comm.CommunicationReference, 0x46, 0);
            // A two-byte answer goes to both the one-byte and the two-byte bit command, and each
            // is expected to accept it.
            read.DataResponse = new byte[] { 0xA5, 0x81 };
            Assert.True(dtm.Bo.GetCmd(TestDtm.CID_BITS).OnReadTransactionResponse(read));
            Assert.True(dtm.Bo.GetCmd(TestDtm.CID_BITS16).OnReadTransactionResponse(read));
        }

        [Fact]
        public void ErrorReport_ListsDeviceErrorsWithIndexAndSubIndexInOneMessage()
        {
            TestDtm dtm = new TestDtm();
            dtm.Master[0x41, 2] = null;
            dtm.Master[0x44, 0] = null;
            dtm.Connect();

            dtm.Bo.Upload();

            string message = Assert.Single(dtm.Frame.ErrorMessages);
            Assert.StartsWith("The upload from the device reported errors: ", message);
            // The index is written in decimal (0x41 = 65) with its subindex; for 0x44 = 68 at
            // subindex 0 the subindex part is left out.
            Assert.Contains("IoLink Index: 65 SubIndex: 2: ErrorCode: 128 AdditionalCode: 17\n", message);
            Assert.Contains("IoLink Index: 68: ErrorCode: 128 AdditionalCode: 17\n", message);
        }

        [Fact]
        public void ErrorReport_ListsCommunicationErrorsOfUploadAndDownload()
        {
            TestDtm dtm = new TestDtm();
            dtm.Connect();
            // The device is unplugged only after Connect, so the connect succeeds and every later
            // answer carries CommErrorNoDevice.
            dtm.Master.Unplugged = true;

            dtm.Bo.Upload();
            dtm.Bo.Download();

            Assert.Equal(2, dtm.Frame.ErrorMessages.Count);
            // The upload message names index 0x40 = 64 and the input process data; the download
            // message names 0x42 = 66.
            Assert.Contains("IoLink Index: 64: " + enumCommError.CommErrorNoDevice + "\n", dtm.Frame.ErrorMessages[0]);
            Assert.Contains("IoLink ProcessData Direction: Input: " + enumCommError.CommErrorNoDevice + "\n", dtm.Frame.ErrorMessages[0]);
            Assert.StartsWith("The download to the device reported errors: ", dtm.Frame.ErrorMessages[1]);
            Assert.Contains("IoLink Index: 66: " + enumCommError.CommErrorNoDevice + "\n", dtm.Frame.ErrorMessages[1]);
        }

        [Fact]
        public void Upload_WhileOfflineIsAbortedWithoutMessage()
        {
            TestDtm dtm = new TestDtm();

            // Without Connect, Upload is expected to return false, tell the frame nothing and
            // leave every value as it started.
            Assert.False(dtm.Bo.Upload());

            Assert.Empty(dtm.Frame.ErrorMessages);
            Assert.Equal(0, dtm.Value(TestDtm.CID_INT));
        }
    }
}
