/*
 * Tests how parameter values get from a connected DTM into the simulated master: full download,
 * per-parameter DownloadValue, online direct write and online reads. Each test builds a fresh
 * TestDtm, sets values through WriteGUIValue into a chosen dataset, and then checks the raw bytes
 * stored in Master by index and subindex, plus the values now held in the parameter, application
 * or online dataset. Writes only reach Master after Connect, and only parameters still in
 * ParameterList are sent on a direct write.
 */
using System.Text;

using SELBERO.PROTOCOL.IOLINK.Cmds;

using Xunit;
using DATASET = CW.Communication.Lib.Base.BaseDefinitions.DATASET;
using TRANSACTION_TYPE = CW.Communication.Lib.Base.BaseDefinitions.TRANSACTION_TYPE;

namespace Tests
{
    /// <summary>
    /// Download, online direct write, DownloadValue and online values from a connected DTM.
    /// </summary>
    public class WriteTests
    {
        [Fact]
        public void Download_WritesPackedValuesAndCopiesThemToApplicationDataset()
        {
            // Expected packing: 300 wraps to 300 - 256 = 44, 0x1234 goes out big-endian, and the
            // string "65538" is parsed to 65536 + 2, giving 0,1,0,2. "Hi" keeps its length, and
            // the fixed string "ab" is space-padded to 8 bytes.
            TestDtm dtm = new TestDtm();
            dtm.Connect();
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BYTE, 300);
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_INT, 0x1234);
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_LONG, "65538");
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_STRING, "Hi");
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_FIXSTRING, "ab");
            // Bits 0 and 7 give 0x81. Bits 1 and 15 of the 16-bit object give 0x8002, sent high
            // byte first.
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BITS, 1);
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BITS + 7, 1);
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BITS16 + 1, 1);
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BITS16 + 15, 1);

            Assert.True(dtm.Bo.Download());

            Assert.Equal(new byte[] { 44 }, dtm.Master[0x40, 0]);
            Assert.Equal(new byte[] { 0x12, 0x34 }, dtm.Master[0x42, 0]);
            Assert.Equal(new byte[] { 0, 1, 0, 2 }, dtm.Master[0x43, 0]);
            Assert.Equal(Encoding.UTF8.GetBytes("Hi"), dtm.Master[0x44, 0]);
            Assert.Equal(Encoding.UTF8.GetBytes("ab      "), dtm.Master[0x45, 0]);
            Assert.Equal(new byte[] { 0x81 }, dtm.Master[0x46, 0]);
            Assert.Equal(new byte[] { 0x80, 0x02 }, dtm.Master[0x48, 0]);
            // After a successful download, values are copied into the application dataset, bit
            // entries included.
            Assert.Equal(0x1234, dtm.Value(TestDtm.CID_INT, DATASET.DS_APPLICATION));
            Assert.Equal(1, dtm.Value(TestDtm.CID_BITS16 + 15, DATASET.DS_APPLICATION));
            Assert.Empty(dtm.Frame.ErrorMessages);
        }

        [Fact]
        public void DirectWrite_SendsOnlyListedParametersWhileOnline()
        {
            // This instance is never connected, so its write only lands in the parameter dataset.
            TestDtm offline = new TestDtm(onlinedirectwrite: true);
            TestDtm dtm = new TestDtm(onlinedirectwrite: true);
            // Bit 5 is set before Connect, so it is not sent and later stays out of the
            // application dataset.
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BITS + 5, 1);
            dtm.Connect();
            // Without this entry the online int write is not sent: Master keeps 0x12,0x34, while
            // the parameter dataset still takes 5.
            dtm.Bo.ParameterList.Remove("Param" + TestDtm.CID_INT);

            Assert.True(offline.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BYTE, 9));
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_INT, 5);
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BITS + 2, 1);

            // With subindex access only the bit goes out, at its subindex.
            Assert.Equal(new byte[] { 1 }, dtm.Master[0x46, 3]);
            // The whole object at subindex 0 keeps 0xA5, because only subindex 3 (bit 2) was
            // written.
            Assert.Equal(new byte[] { 0xA5 }, dtm.Master[0x46, 0]);
            // Only the written bit is copied into the application dataset.
            Assert.Equal(1, dtm.Value(TestDtm.CID_BITS + 2, DATASET.DS_APPLICATION));
            Assert.Equal(0, dtm.Value(TestDtm.CID_BITS + 5, DATASET.DS_APPLICATION));
            Assert.Equal(new byte[] { 0x12, 0x34 }, dtm.Master[0x42, 0]);
            Assert.Equal(5, dtm.Value(TestDtm.CID_INT));
            // The offline Master still reports 0x2A at 0x40, even though the parameter dataset
            // holds 9.
            Assert.Equal(new byte[] { 0x2A }, offline.Master[0x40, 0]);
            Assert.Equal(9, offline.Value(TestDtm.CID_BYTE));
        }

        [Fact]
        public void DirectWrite_WithoutSubIndexAccessTakesOtherBitsFromApplicationDataset()
        {
            TestDtm dtm = new TestDtm(onlinedirectwrite: true);
            // Bits 0 and 1 come from the application dataset. Bit 7 is only in the parameter
            // dataset and was set while offline.
            dtm.Bo.WriteGUIValue(DATASET.DS_APPLICATION, TestDtm.CID_BITSNOSUB, 1);
            dtm.Bo.WriteGUIValue(DATASET.DS_APPLICATION, TestDtm.CID_BITSNOSUB + 1, 1);
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BITSNOSUB + 7, 1);
            dtm.Connect();

            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_BITSNOSUB + 3, 1);

            // The sent byte is application bits 0 and 1 plus the written bit 3, giving 0x0B. Bit 7
            // from the parameter dataset would have made it 0x8B.
            Assert.Equal(new byte[] { 0x0B }, dtm.Master[0x47, 0]);
            // Only the written bit is copied into the application dataset.
            Assert.Equal(1, dtm.Value(TestDtm.CID_BITSNOSUB + 3, DATASET.DS_APPLICATION));
            Assert.Equal(0, dtm.Value(TestDtm.CID_BITSNOSUB + 7, DATASET.DS_APPLICATION));
        }

        [Fact]
        public void DownloadValue_WritesObjectOfChosenDataset()
        {
            TestDtm dtm = new TestDtm();
            dtm.Connect();
            dtm.Bo.WriteGUIValue(DATASET.DS_PARAMETER, TestDtm.CID_INT, 0x0102);
            dtm.Bo.WriteGUIValue(DATASET.DS_APPLICATION, TestDtm.CID_LONG, "4");

            // With no dataset named, the value is taken from the parameter dataset.
            Assert.True(dtm.Bo.DownloadValue(TestDtm.CID_INT));
            Assert.Equal(new byte[] { 1, 2 }, dtm.Master[0x42, 0]);
            Assert.True(dtm.Bo.DownloadValue(TestDtm.CID_LONG, DATASET.DS_APPLICATION));
            Assert.Equal(new byte[] { 0, 0, 0, 4 }, dtm.Master[0x43, 0]);
            // A command built with its own subindex writes there.
            Assert.True(dtm.Bo.DownloadValue(TestDtm.CID_BYTESUB));
            // CID_BYTESUB was never written, so 0 goes out at subindex 2 of 0x41.
            Assert.Equal(new byte[] { 0 }, dtm.Master[0x41, 2]);
        }

        [Fact]
        public void DownloadValue_RefusedOfflineOrWithoutObjectOrCommand()
        {
            TestDtm offline = new TestDtm();
            TestDtm dtm = new TestDtm();
            dtm.Connect();

            // A DownloadValue call is refused when the DTM is offline, when the id has no object,
            // and for the events entry, even while connected.
            Assert.False(offline.Bo.DownloadValue(TestDtm.CID_INT));
            Assert.False(dtm.Bo.DownloadValue(999));
            Assert.False(dtm.Bo.DownloadValue(TestDtm.CID_EVENTS));
        }

        [Fact]
        public void OnlineValues_ReadFillsOnlyOnlineDatasetAndOnlineFillsBoth()
        {
            TestDtm dtm = new TestDtm(supportonlinevariables: true);
            dtm.Connect();
            IoLinkBaseCmd intcmd = (IoLinkBaseCmd)dtm.Bo.GetCmd(TestDtm.CID_INT);
            IoLinkBaseCmd bytecmd = (IoLinkBaseCmd)dtm.Bo.GetCmd(TestDtm.CID_BYTE);

            // A READ transaction fills only the online dataset, while an ONLINE transaction fills
            // both the online and parameter datasets.
            dtm.Comm.TransactionRequest(intcmd.GetReadTransaction(dtm.Comm.CommunicationReference, TRANSACTION_TYPE.READ), dtm.Bo);
            dtm.Comm.TransactionRequest(bytecmd.GetReadTransaction(dtm.Comm.CommunicationReference, TRANSACTION_TYPE.ONLINE), dtm.Bo);

            Assert.Equal(0x1234, dtm.Value(TestDtm.CID_INT, DATASET.DS_ONLINE));
            Assert.Equal(0, dtm.Value(TestDtm.CID_INT));
            Assert.Equal((byte)0x2A, dtm.Value(TestDtm.CID_BYTE, DATASET.DS_ONLINE));
            Assert.Equal((byte)0x2A, dtm.Value(TestDtm.CID_BYTE));
            // An upload reads into the parameter dataset.
            dtm.Bo.Upload();
            Assert.Equal(0x1234, dtm.Value(TestDtm.CID_INT));
        }
    }
}
