// Stand-in for the IO-Link communication library (CW.Communication.Lib.Iolink): the IO-Link
// transactions, their answers and the event data, with only the members that the IO-Link layer
// calls and the master stand-in fills in.
using System.Collections;
using System.Globalization;

using FDTGenericBaseCs.CW;
using CW.Communication.Lib.Base;

namespace CW.Communication.Lib.Iolink
{
    public enum enumCommError
    {
        CommErrorIsOk,
        CommErrorNoDevice,
    }

    public enum enumIOLinkDirection
    {
        Input,
        Output,
    }

    /// <summary>
    /// One event of an IO-Link device: its qualifier and its event code.
    /// </summary>
    public class IoLinkEventData
    {
        private byte m_Qualifier;
        private ushort m_Code;

        public IoLinkEventData(byte qualifier, ushort code)
        {
            m_Qualifier = qualifier;
            m_Code = code;
        }

        /// <summary>
        /// One line of text, e.g. "Qualifier: 0xE4 Code: 0x8C10".
        /// </summary>
        public string Serialize()
        {
            return "Qualifier: 0x" + m_Qualifier.ToString("X2", CultureInfo.InvariantCulture) +
                   " Code: 0x" + m_Code.ToString("X4", CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// An IO-Link request whose answer can carry a device error code with its additional code.
    /// </summary>
    public abstract class IOLinkTransactionInfo : BaseTransactionInfo
    {
        private byte m_IoLinkErrorCode = 0;
        private byte m_IoLinkAdditionalCode = 0;

        protected IOLinkTransactionInfo(string commref, BaseDefinitions.TRANSACTION_TYPE type)
            : base(commref, type)
        {
        }

        public byte IoLinkErrorCode
        {
            get { return m_IoLinkErrorCode; }
            set { m_IoLinkErrorCode = value; }
        }
        public byte IoLinkAdditionalCode
        {
            get { return m_IoLinkAdditionalCode; }
            set { m_IoLinkAdditionalCode = value; }
        }
    }

    /// <summary>
    /// Read of an index and subindex (ISDU).
    /// </summary>
    public class IOLinkReadTransactionInfo : IOLinkTransactionInfo
    {
        private ushort m_ReadIndex;
        private ushort m_ReadSubIndex;
        private byte[] m_DataResponse;

        private IOLinkReadTransactionInfo(string commref, ushort index, ushort subindex)
            : base(commref, BaseDefinitions.TRANSACTION_TYPE.READ)
        {
            m_ReadIndex = index;
            m_ReadSubIndex = subindex;
        }

        public static IOLinkReadTransactionInfo MakeReadTransaction(string commref, ushort index, ushort subindex)
        {
            return new IOLinkReadTransactionInfo(commref, index, subindex);
        }

        public ushort ReadIndex
        {
            get { return m_ReadIndex; }
        }
        public ushort ReadSubIndex
        {
            get { return m_ReadSubIndex; }
        }
        public byte[] DataResponse
        {
            get { return m_DataResponse; }
            set { m_DataResponse = value; }
        }
    }

    /// <summary>
    /// Read of the input or the output process data.
    /// </summary>
    public class IOLinkReadProcessDataInfo : IOLinkTransactionInfo
    {
        private enumIOLinkDirection m_IoLinkDirection;
        private byte[] m_DataResponse;

        private IOLinkReadProcessDataInfo(string commref, enumIOLinkDirection direction)
            : base(commref, BaseDefinitions.TRANSACTION_TYPE.READ)
        {
            m_IoLinkDirection = direction;
        }

        public static IOLinkReadProcessDataInfo MakeReadTransaction(string commref, enumIOLinkDirection direction)
        {
            return new IOLinkReadProcessDataInfo(commref, direction);
        }

        public enumIOLinkDirection IoLinkDirection
        {
            get { return m_IoLinkDirection; }
        }
        public byte[] DataResponse
        {
            get { return m_DataResponse; }
            set { m_DataResponse = value; }
        }
    }

    /// <summary>
    /// Write of data to an index and subindex (ISDU). RequestSubIndex is the subindex of the
    /// variable that the write was made for, null when none was given.
    /// </summary>
    public class IOLinkWriteTransactionInfo : IOLinkTransactionInfo
    {
        private ushort m_WriteIndex;
        private ushort m_WriteSubIndex;
        private byte[] m_DataRequest;
        private byte? m_RequestSubIndex;

        private IOLinkWriteTransactionInfo(string commref, ushort index, ushort subindex, byte[] data, byte? requestsubindex)
            : base(commref, BaseDefinitions.TRANSACTION_TYPE.WRITE)
        {
            m_WriteIndex = index;
            m_WriteSubIndex = subindex;
            m_DataRequest = data;
            m_RequestSubIndex = requestsubindex;
        }

        public static IOLinkWriteTransactionInfo MakeWriteTransaction(string commref, ushort index, ushort subindex, byte[] data, byte? requestsubindex)
        {
            return new IOLinkWriteTransactionInfo(commref, index, subindex, data, requestsubindex);
        }

        public ushort WriteIndex
        {
            get { return m_WriteIndex; }
        }
        public ushort WriteSubIndex
        {
            get { return m_WriteSubIndex; }
        }
        public byte[] DataRequest
        {
            get { return m_DataRequest; }
        }
        public byte? RequestSubIndex
        {
            get { return m_RequestSubIndex; }
        }
    }

    /// <summary>
    /// Write of the output process data.
    /// </summary>
    public class IOLinkWriteOutputProcessDataInfo : IOLinkTransactionInfo
    {
        private byte[] m_DataRequest;

        private IOLinkWriteOutputProcessDataInfo(string commref, byte[] data)
            : base(commref, BaseDefinitions.TRANSACTION_TYPE.WRITE)
        {
            m_DataRequest = data;
        }

        public static IOLinkWriteOutputProcessDataInfo MakeWriteTransaction(string commref, byte[] data)
        {
            return new IOLinkWriteOutputProcessDataInfo(commref, data);
        }

        public byte[] DataRequest
        {
            get { return m_DataRequest; }
        }
    }

    /// <summary>
    /// Subscribes the caller to the events of the device.
    /// </summary>
    public class IOLinkSubscribeRequestInfo : IOLinkTransactionInfo
    {
        private IOLinkSubscribeRequestInfo(string commref)
            : base(commref, BaseDefinitions.TRANSACTION_TYPE.READ)
        {
        }

        public static IOLinkSubscribeRequestInfo MakeTransaction(string commref)
        {
            return new IOLinkSubscribeRequestInfo(commref);
        }
    }

    /// <summary>
    /// Ends the subscription to the events of the device.
    /// </summary>
    public class IOLinkUnsubscribeRequestInfo : IOLinkTransactionInfo
    {
        private IOLinkUnsubscribeRequestInfo(string commref)
            : base(commref, BaseDefinitions.TRANSACTION_TYPE.READ)
        {
        }

        public static IOLinkUnsubscribeRequestInfo MakeTransaction(string commref)
        {
            return new IOLinkUnsubscribeRequestInfo(commref);
        }
    }

    /// <summary>
    /// Asks for the events that appeared; the answer holds them in EventList.
    /// </summary>
    public class IOLinkAppearedEventsRequestInfo : IOLinkTransactionInfo
    {
        private ArrayList m_EventList = new ArrayList();

        private IOLinkAppearedEventsRequestInfo(string commref)
            : base(commref, BaseDefinitions.TRANSACTION_TYPE.READ)
        {
        }

        public static IOLinkAppearedEventsRequestInfo MakeTransaction(string commref)
        {
            return new IOLinkAppearedEventsRequestInfo(commref);
        }

        public ArrayList EventList
        {
            get { return m_EventList; }
        }
    }
}
