using System.Collections.Generic;

using CW.Communication.Lib.Iolink;
using Jigfdt.Fdt100;
using Xunit;
using DATASET = CW.Communication.Lib.Base.BaseDefinitions.DATASET;
using FDT_STATE = CW.Communication.Lib.Base.BaseDefinitions.FDT_STATE;

namespace Tests
{
    /// <summary>
    /// The event subscription of a connected DTM and the release of its communication.
    /// </summary>
    public class EventAndReleaseTests
    {
        [Fact]
        public void Events_ReadOnConnectAndPushedLaterWithOnlyNewOnesAnnounced()
        {
            TestDtm dtm = new TestDtm();
            List<int> announced = new List<int>();
            dtm.Comm.IoLinkEventListChanged += (sender, e) => announced.Add(e.EventList.Count);
            // Null and the string parameter are refused and only CID_EVENTS is taken, so the event
            // text later goes there and never into CID_STRING.
            Assert.False(dtm.Comm.SetEventListVariable(null));
            Assert.True(dtm.Comm.SetEventListVariable(dtm.Bo.GetObject(DATASET.DS_PARAMETER, TestDtm.CID_EVENTS)));
            Assert.False(dtm.Comm.SetEventListVariable(dtm.Bo.GetObject(DATASET.DS_PARAMETER, TestDtm.CID_STRING)));
            dtm.Master.RaiseEvent(new IoLinkEventData(0xE4, 0x8C10));
            dtm.Master.RaiseEvent(new IoLinkEventData(0xE4, 0x8C20));

            dtm.Connect();
            dtm.Master.RaiseEvent(new IoLinkEventData(0xF4, 0x1800));

            // Connect reads both pending events in one announcement (2), and the event pushed
            // after it is announced alone (1). The text keeps all three, each ended by a newline.
            Assert.Equal(new int[] { 2, 1 }, announced);
            Assert.Equal("Qualifier: 0xE4 Code: 0x8C10\nQualifier: 0xE4 Code: 0x8C20\nQualifier: 0xF4 Code: 0x1800\n",
                         dtm.Value(TestDtm.CID_EVENTS));
            Assert.Equal("", dtm.Value(TestDtm.CID_STRING));
            dtm.Comm.ClearEventList();
            Assert.Equal("", dtm.Value(TestDtm.CID_EVENTS));
            // A listener that clears the list is not undone by the text of the events it was told of.
            dtm.Comm.IoLinkEventListChanged += (sender, e) => dtm.Comm.ClearEventList();
            dtm.Master.RaiseEvent(new IoLinkEventData(0xF4, 0x1800));
            Assert.Equal("", dtm.Value(TestDtm.CID_EVENTS));
        }

        [Fact]
        public void Events_NotSubscribedWithoutVariableOrWhenConnectFails()
        {
            TestDtm novariable = new TestDtm();
            TestDtm wrongprotocol = new TestDtm(protocolid: "Profibus");
            wrongprotocol.Comm.SetEventListVariable(wrongprotocol.Bo.GetObject(DATASET.DS_PARAMETER, TestDtm.CID_EVENTS));

            Assert.True(novariable.Connect());
            Assert.False(wrongprotocol.Connect());

            Assert.False(novariable.Master.Subscribed);
            Assert.False(wrongprotocol.Master.Subscribed);
            Assert.Equal(FDT_STATE.StateOffline, wrongprotocol.CurrentState);
        }

        [Fact]
        public void Release_FinishesOnlyWhenUnsubscribeAnswered()
        {
            TestDtm dtm = new TestDtm();
            dtm.Comm.SetEventListVariable(dtm.Bo.GetObject(DATASET.DS_PARAMETER, TestDtm.CID_EVENTS));
            dtm.Connect();
            Assert.True(dtm.Master.Subscribed);
            Assert.Equal(FDT_STATE.StateOnline, dtm.CurrentState);

            Assert.True(((IDtm)dtm).PrepareToReleaseCommunication());

            // The frame was told once, when the master had already ended the subscription.
            Assert.Equal(new bool[] { false }, dtm.Frame.SubscribedWhenReleased);
            Assert.Equal(FDT_STATE.StateOffline, dtm.CurrentState);
            Assert.Null(dtm.Comm.CommunicationReference);
        }

        [Fact]
        public void Release_WithoutEventVariableHappensAtOnce()
        {
            TestDtm dtm = new TestDtm();
            dtm.Connect();

            Assert.True(((IDtm)dtm).PrepareToReleaseCommunication());

            // Without an event variable there is no unsubscribe to wait for, and the frame is
            // still told exactly once.
            Assert.Single(dtm.Frame.SubscribedWhenReleased);
            Assert.Equal(FDT_STATE.StateOffline, dtm.CurrentState);
        }
    }
}
