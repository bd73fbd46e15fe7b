// Stand-in for the FDT 1.x interfaces (Jigfdt.Fdt100) between a frame application, a device DTM
// and the communication channel of its parent DTM, with only the members that the IO-Link layer
// and its host call.
using FDTGenericBaseCs.CW;

namespace Jigfdt.Fdt100
{
    /// <summary>
    /// What the frame calls on a DTM.
    /// </summary>
    public interface IDtm
    {
        bool PrepareToReleaseCommunication();
    }

    /// <summary>
    /// The frame's side that a DTM reports to.
    /// </summary>
    public interface IDtmEvents
    {
        void OnErrorMessage(string message);
        void OnPreparedToReleaseCommunication();
    }

    /// <summary>
    /// The communication channel that a parent DTM offers its device DTMs.
    /// </summary>
    public interface IFdtCommunication
    {
        /// <summary>
        /// Gives a communication reference, or null when none of the protocol ids is served.
        /// </summary>
        string ConnectRequest(string[] protocolids);

        /// <summary>
        /// False when the request is refused; else the answer goes to callback.
        /// </summary>
        bool TransactionRequest(BaseTransactionInfo info, ITransactionCallback callback);

        void DisconnectRequest(string commref);
    }
}
