// Stand-in for the generic FDT base library (FDTGenericBaseCs.CW): the data type, the transaction
// info and callback, and the transaction block, with only the members that the IO-Link layer calls.
using System;
using System.Globalization;
using System.Threading;

using CW.Communication.Lib.Base;
using CW.Communication.Lib.Iolink;

namespace FDTGenericBaseCs.CW
{
    /// <summary>
    /// A named value. Int and String read the value in the invariant culture.
    /// </summary>
    public class CWGenericDataType
    {
        private string m_Name;
        private object m_Value;

        public CWGenericDataType(string name, object value)
        {
            m_Name = name;
            m_Value = value;
        }

        public string Name
        {
            get { return m_Name; }
        }
        public object Value
        {
            get { return m_Value; }
            set { m_Value = value; }
        }
        public long Int
        {
            get { return Convert.ToInt64(m_Value, CultureInfo.InvariantCulture); }
        }
        public string String
        {
            get { return Convert.ToString(m_Value, CultureInfo.InvariantCulture); }
        }
    }

    /// <summary>
    /// One request to a device over a communication reference, with its answer filled in by the
    /// channel. Every transaction gets its own invoke id.
    /// </summary>
    public abstract class BaseTransactionInfo
    {
        private static int m_LastInvokeId = 0;

        private string m_InvokeID;
        private string m_CommunicationReference;
        private enumCommError m_CommError = enumCommError.CommErrorIsOk;
        private BaseDefinitions.TRANSACTION_TYPE m_Type;

        protected BaseTransactionInfo(string commref, BaseDefinitions.TRANSACTION_TYPE type)
        {
            m_InvokeID = Interlocked.Increment(ref m_LastInvokeId).ToString(CultureInfo.InvariantCulture);
            m_CommunicationReference = commref;
            m_Type = type;
        }

        public string InvokeID
        {
            get { return m_InvokeID; }
        }
        public string CommunicationReference
        {
            get { return m_CommunicationReference; }
        }
        public enumCommError CommError
        {
            get { return m_CommError; }
            set { m_CommError = value; }
        }
        public BaseDefinitions.TRANSACTION_TYPE Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }
    }

    /// <summary>
    /// Receives the answer of a transaction.
    /// </summary>
    public interface ITransactionCallback
    {
        void OnTransactionResponse(BaseTransactionInfo info);
    }

    /// <summary>
    /// A group of transactions of one type, such as an upload or a download.
    /// </summary>
    public class TransactionBlock
    {
        private BaseDefinitions.TRANSACTION_TYPE m_Type;

        public TransactionBlock(BaseDefinitions.TRANSACTION_TYPE type)
        {
            m_Type = type;
        }

        public BaseDefinitions.TRANSACTION_TYPE Type
        {
            get { return m_Type; }
        }
    }
}
