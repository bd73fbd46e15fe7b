/*
 * Connects IO-Link device commands to the business object's data. Each transaction response is
 * routed to the command registered under a key built from the response's index, subindex or
 * process-data direction, and write transactions are sent when a value must reach the device.
 * While an upload or download transaction block runs, a StringBuilder collects one line per failed
 * read or write. The block's Started state creates it, and Finished or Aborted reports and drops
 * it, so UpdownloadActive and AddUpDownloadError only act between those states. WriteGUIValue can
 * also push a changed parameter straight to the device when the object is online and direct
 * writing was enabled at construction.
 */
using System;
using System.Linq;
using System.Text;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Communication;
using SELBERO.DTM.DeviceDescription;
using SELBERO.PROTOCOL.IOLINK.Cmds;
using SELBERO.PROTOCOL.IOLINK.DeviceDescription;
using SELBERO.PROTOCOL.IOLINK.Communication;
using SELBERO.PROTOCOL.IOLINK.General;

using CWBaseDefinitions = CW.Communication.Lib.Base.BaseDefinitions;
using CWGenericBase = FDTGenericBaseCs.CW;
using CWGenericDataType = FDTGenericBaseCs.CW.CWGenericDataType;
using CWIoLinkCommunication = CW.Communication.Lib.Iolink;
using System.Runtime.InteropServices;

namespace SELBERO.PROTOCOL.IOLINK.BusinessObject
{
    [ComVisible(false)]
    public class IoLinkBaseBo : BaseBo
    {
        /// <summary>
        /// Null while no upload or download block is running; being non-null is what
        /// UpdownloadActive reports. Each entry ends with a newline, so the final message lists one
        /// failure per line.
        /// </summary>
        StringBuilder m_UpDownloadErrorList = null;

        /// <summary>
        /// Set only by the constructor. When true, edits of parameters named in ParameterList are
        /// written to the device as they are made, but only while the state is online.
        /// </summary>
        bool m_OnlineDirectWrite = false;


        public IoLinkBaseBo(string datapath, bool supportonlinevariables, bool onlinedirectwrite = false)
            : base(datapath, supportonlinevariables)
        {
            m_OnlineDirectWrite = onlinedirectwrite;
        }

        /// <summary>
        /// The device write comes in addition to the base write, not instead of it:
        /// base.WriteGUIValue runs on every path, whether or not a transaction was sent.
        /// </summary>
        public override bool WriteGUIValue(CW.Communication.Lib.Base.BaseDefinitions.DATASET enDataSet, int ObjectId, object Value)
        {
            if (m_OnlineDirectWrite &&
                enDataSet == CW.Communication.Lib.Base.BaseDefinitions.DATASET.DS_PARAMETER &&
                DTMModule.CurrentState == CW.Communication.Lib.Base.BaseDefinitions.FDT_STATE.StateOnline)
            {
                CWGenericDataType datatype = GetObject(CW.Communication.Lib.Base.BaseDefinitions.DATASET.DS_PARAMETER, ObjectId);
                if (datatype != null && ParameterList.Contains(datatype.Name))
                {
                    // ObjectId binds to the int? overload of GetWriteTransaction, so the command
                    // picks the subindex belonging to this object and packs from its own current
                    // dataset.
                    IoLinkBaseCmd iolinkcmd = GetCmd(ObjectId) as IoLinkBaseCmd;

                    if (iolinkcmd != null)
                    {
                        // The value is stored before the transaction is built because
                        // GetWriteTransaction packs its bytes from the stored objects; building
                        // first would send the old value.
                        datatype.Value = Value;
                        ((IoLinkDeviceComm)CommModule).TransactionRequest(iolinkcmd.GetWriteTransaction(CommModule.CommunicationReference, ObjectId),
                                                       this);

                    }
                }
            }

            return base.WriteGUIValue(enDataSet, ObjectId, Value);
        }

        protected override DeviceDescriptorList GetDeviceDescriptorList()
        {
            // Builds the IO-Link descriptor list from DataPath.
            return new IoLinkDeviceDescriptorList(DataPath, null, true);
        }

        public override void OnTransactionBlockStateChange(CWGenericBase.TransactionBlock TBlock, CWBaseDefinitions.TBLOCK_STATE blockState)
        {
            // The base handler runs first. Only upload and download blocks touch the error list;
            // other transaction types pass through unchanged.
            base.OnTransactionBlockStateChange(TBlock, blockState);

            if (TBlock.Type == CWBaseDefinitions.TRANSACTION_TYPE.DOWNLOAD || TBlock.Type == CWBaseDefinitions.TRANSACTION_TYPE.UPLOAD)
            {
                string msg;
                switch (blockState)
                {
                    case CW.Communication.Lib.Base.BaseDefinitions.TBLOCK_STATE.Finished:
                    case CW.Communication.Lib.Base.BaseDefinitions.TBLOCK_STATE.Aborted:
                        // Finished and Aborted are handled alike. Any gathered failures are
                        // reported once through OnErrorMessage, using the download or upload text
                        // according to the block type, and the list is then dropped so later
                        // responses stop recording. An empty list raises no message.
                        if (m_UpDownloadErrorList != null)
                        {
                            if (m_UpDownloadErrorList.Length > 0)
                            {
                                msg = GetLangStringMsg(TBlock.Type == CW.Communication.Lib.Base.BaseDefinitions.TRANSACTION_TYPE.DOWNLOAD ? GeneralConsts.CMSG_DOWNLOADERROR : GeneralConsts.CMSG_UPLOADERROR,
                                                        m_UpDownloadErrorList.ToString());

                                DTMModule.Events.OnErrorMessage(msg);
                            }
                            m_UpDownloadErrorList = null;
                        }
                        break;

                    case CW.Communication.Lib.Base.BaseDefinitions.TBLOCK_STATE.Started:
                        // A new Started replaces any list left from an earlier block, discarding
                        // its entries unreported.
                        m_UpDownloadErrorList = new StringBuilder();
                        break;
                    default:
                        break;
                }
            }

        }


        public override void OnTransactionResponse(CWGenericBase.BaseTransactionInfo TInfo)
        {
            // The first lookup ignores the subindex, so a command registered for a whole index
            // (key INDEX_16) receives responses for all of its subindexes. Only when none is found
            // is the subindex key (INDEX_16_SUBINDEX_3) tried. An empty key means the response is
            // none of the four IO-Link kinds, and it is ignored.
            string hashcode = IoLinkBaseCmd.GetHashKey(TInfo, false);

            if (hashcode != "")
            {
                SELBERO.DTM.Cmds.BaseCmd iolinkcmd = null;

                iolinkcmd = GetCmd(hashcode);
                if (iolinkcmd == null)
                {
                    hashcode = IoLinkBaseCmd.GetHashKey(TInfo, true);
                    iolinkcmd = GetCmd(hashcode);
                }

                if (iolinkcmd != null)
                {
                    string errortext;
                    if (TInfo is CWIoLinkCommunication.IOLinkReadTransactionInfo ||
                        TInfo is CWIoLinkCommunication.IOLinkReadProcessDataInfo)
                    {
                        // With online variables enabled, a plain READ goes only to the online
                        // dataset, while an ONLINE-type response goes to the single-argument
                        // handler and then also to the online dataset. Without online variables,
                        // every read goes only to the single-argument handler.
                        if (SupportOnlineVariables && TInfo.Type == CW.Communication.Lib.Base.BaseDefinitions.TRANSACTION_TYPE.READ)
                        {
                            iolinkcmd.OnReadTransactionResponse(CW.Communication.Lib.Base.BaseDefinitions.DATASET.DS_ONLINE, TInfo);
                        }
                        else
                        {
                            iolinkcmd.OnReadTransactionResponse(TInfo);
                            if (SupportOnlineVariables && TInfo.Type == CW.Communication.Lib.Base.BaseDefinitions.TRANSACTION_TYPE.ONLINE)
                            {
                                iolinkcmd.OnReadTransactionResponse(CW.Communication.Lib.Base.BaseDefinitions.DATASET.DS_ONLINE, TInfo);

                            }
                        }

                        if (UpdownloadActive)
                        {
                            errortext = "";
                            if (TInfo is CWIoLinkCommunication.IOLinkReadTransactionInfo)
                            {
                                CWIoLinkCommunication.IOLinkReadTransactionInfo iotrans = TInfo as CWIoLinkCommunication.IOLinkReadTransactionInfo;

                                // A communication error is recorded in preference to the device's
                                // error code, which is only looked at when transport succeeded.
                                // Example entry: "IoLink Index: 16 SubIndex: 3: " followed by the
                                // error name; the SubIndex part is left out for subindex 0.
                                if (TInfo.CommError != CWIoLinkCommunication.enumCommError.CommErrorIsOk)
                                {
                                    errortext = "IoLink Index: " + iotrans.ReadIndex.ToString();
                                    if (iotrans.ReadSubIndex != 0)
                                    {
                                        errortext += " SubIndex: " + iotrans.ReadSubIndex.ToString();
                                    }
                                    errortext += ": " + iotrans.CommError.ToString();
                                    AddUpDownloadError(errortext);
                                }
                                else if (iotrans.IoLinkErrorCode != 0)
                                {
                                    errortext = "IoLink Index: " + iotrans.ReadIndex.ToString();
                                    if (iotrans.ReadSubIndex != 0)
                                    {
                                        errortext += " SubIndex: " + iotrans.ReadSubIndex.ToString();
                                    }
                                    errortext += ": ErrorCode: " + iotrans.IoLinkErrorCode.ToString() +
                                                 " AdditionalCode: " + iotrans.IoLinkAdditionalCode.ToString();

                                    AddUpDownloadError(errortext);
                                }
                            }
                            else if (TInfo is CWIoLinkCommunication.IOLinkReadProcessDataInfo)
                            {
                                CWIoLinkCommunication.IOLinkReadProcessDataInfo ioprocess = TInfo as CWIoLinkCommunication.IOLinkReadProcessDataInfo;

                                // Process-data entries are labelled by direction instead of by
                                // index.
                                if (TInfo.CommError != CWIoLinkCommunication.enumCommError.CommErrorIsOk)
                                {
                                    AddUpDownloadError("IoLink ProcessData Direction: " + ioprocess.IoLinkDirection.ToString() +
                                                       ": " + ioprocess.CommError.ToString());
                                }
                                else if (ioprocess.IoLinkErrorCode != 0)
                                {
                                    errortext = "IoLink ProcessData Direction: " + ioprocess.IoLinkDirection.ToString() + ": ErrorCode: " + ioprocess.IoLinkErrorCode.ToString() + " AdditionalCode: " + ioprocess.IoLinkAdditionalCode.ToString();
                                    AddUpDownloadError(errortext);
                                }
                            }
                        }
                    }
                    else if (TInfo is CWIoLinkCommunication.IOLinkWriteTransactionInfo)
                    {
                        CWIoLinkCommunication.IOLinkWriteTransactionInfo iotrans = TInfo as CWIoLinkCommunication.IOLinkWriteTransactionInfo;

                        if (iolinkcmd != null)
                        {
                            // The command receives the write result before any error is recorded,
                            // whether or not the write succeeded.
                            iolinkcmd.OnWriteTransactionResponse(iotrans);
                        }

                        if (UpdownloadActive)
                        {
                            errortext = "";
                            if (iotrans.CommError != CWIoLinkCommunication.enumCommError.CommErrorIsOk)
                            {
                                errortext = "IoLink Index: " + iotrans.WriteIndex.ToString();
                                if (iotrans.WriteSubIndex != 0)
                                {
                                    errortext += " SubIndex: " + iotrans.WriteSubIndex.ToString();
                                }
                                errortext += ": " + iotrans.CommError.ToString();
                                AddUpDownloadError(errortext);
                            }
                            else if (iotrans.IoLinkErrorCode != 0)
                            {
                                errortext = "IoLink Index: " + iotrans.WriteIndex.ToString();
                                if (iotrans.WriteSubIndex != 0)
                                {
                                    errortext += " SubIndex: " + iotrans.WriteSubIndex.ToString();
                                }
                                errortext += ": ErrorCode: " + iotrans.IoLinkErrorCode.ToString() +
                                             " AdditionalCode: " + iotrans.IoLinkAdditionalCode.ToString();

                                AddUpDownloadError(errortext);

                            }
                        }
                    }
                    else if (TInfo is CWIoLinkCommunication.IOLinkWriteOutputProcessDataInfo)
                    {
                        // Output process-data writes make no command call here; the lookup only
                        // decides whether an error line may be recorded.
                        CWIoLinkCommunication.IOLinkWriteOutputProcessDataInfo outputprocess = TInfo as CWIoLinkCommunication.IOLinkWriteOutputProcessDataInfo;

                        if (UpdownloadActive)
                        {
                            if (outputprocess.CommError != CWIoLinkCommunication.enumCommError.CommErrorIsOk)
                            {
                                AddUpDownloadError("OutputProcessData: " + outputprocess.CommError.ToString());
                            }
                            else if (outputprocess.IoLinkErrorCode != 0)
                            {
                                AddUpDownloadError("OutputProcessData: ErrorCode: " + outputprocess.IoLinkErrorCode.ToString() +
                                                   " AdditionalCode: " + outputprocess.IoLinkAdditionalCode.ToString());
                            }
                        }
                    }

                }
            }



        }

        protected bool UpdownloadActive
        {
            get
            {
                return !(m_UpDownloadErrorList == null);
            }
        }

        /// <summary>
        /// Outside an upload or download block, the text is dropped.
        /// </summary>
        protected void AddUpDownloadError(string text)
        {
            if (m_UpDownloadErrorList != null)
            {
                m_UpDownloadErrorList.Append(text);
                m_UpDownloadErrorList.Append("\n");
            }

        }


        /// <summary>
        /// Sends the stored value of one object in the given dataset (parameter by default) and
        /// returns whether the request was accepted. It returns false when not online, when the
        /// object is missing, or when its command is not an IO-Link command. Unlike WriteGUIValue,
        /// it changes no stored value and does not consult ParameterList.
        /// </summary>
        public bool DownloadValue(int objectid, CWBaseDefinitions.DATASET dataset = CW.Communication.Lib.Base.BaseDefinitions.DATASET.DS_PARAMETER)
        {
            bool ok = false;

            if (DTMModule.CurrentState == CW.Communication.Lib.Base.BaseDefinitions.FDT_STATE.StateOnline)
            {
                CWGenericDataType datatype = GetObject(dataset, objectid);
                if (datatype != null)
                {
                    IoLinkBaseCmd iolinkcmd = GetCmd(objectid) as IoLinkBaseCmd;

                    if (iolinkcmd != null)
                    {
                        // This overload lets the command pack from a dataset other than its own,
                        // and the object id picks the subindex.
                        ok = ((IoLinkDeviceComm)CommModule).TransactionRequest(iolinkcmd.GetWriteTransaction(CommModule.CommunicationReference, dataset, objectid),
                                                       this);
                    }
                }
            }

            return ok;
        }



    }
}
