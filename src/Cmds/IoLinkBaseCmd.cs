/*
 * Base for commands that map business-object variables onto one IO-Link index (optionally one
 * subindex) or onto a process-data direction. Each command is registered under a text key from
 * GetHashKey, and the business object rebuilds the same key from a response to find the command
 * again. Reads and writes are built here as IO-Link transaction objects. Subclasses only turn
 * variables into bytes through GetCmdData(byte) and bytes back into variables through
 * SetCmdData(byte, byte[]). After a confirmed parameter write, the affected variables are copied
 * from the parameter dataset into the application dataset, which the bit commands read for bits
 * they are not writing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SELBERO.DTM.Cmds;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.General;

using CWBaseDefinitions = CW.Communication.Lib.Base.BaseDefinitions;
using CWGenericBase = FDTGenericBaseCs.CW;
using CWGenericDataType = FDTGenericBaseCs.CW.CWGenericDataType;
using CWIoLinkCommunication = CW.Communication.Lib.Iolink;
using System.Runtime.InteropServices;

namespace SELBERO.PROTOCOL.IOLINK.Cmds
{
    [ComVisible(false)]
    public class IoLinkBaseCmd : BaseCmd
    {
        /// <summary>
        /// Only the direction constructor sets this (to ProcessData); the index constructors leave
        /// the enum's default value. Every read and write builder branches on whether it equals
        /// ReadWrite.
        /// </summary>
        enumIOLinkCmdType m_CmdType;

        ushort m_IoLinkIndex;

        /// <summary>
        /// 0 unless the subindex constructor was used. 0 stands for the whole index, both in the
        /// hash key and when choosing what to write.
        /// </summary>
        byte m_IoLinkSubIndex;

        CWIoLinkCommunication.enumIOLinkDirection m_IoLinkDirection;

        /// <summary>
        /// When false, a write aimed at one subindex is sent to subindex 0, with the wanted
        /// subindex passed separately as the request subindex.
        /// </summary>
        bool m_SupportsSubIndex = true;


        /// <summary>
        /// Subindex 0 is left out of the key, so INDEX_16 serves both the whole index and subindex
        /// 0, while subindex 3 gives INDEX_16_SUBINDEX_3.
        /// </summary>
        public static string GetHashKey(ushort iolinkindex, ushort iolinksubindex)
        {
            string hashkey;
            hashkey = "INDEX_" + iolinkindex.ToString();
            if (iolinksubindex != 0 )
            {
                hashkey += "_SUBINDEX_" + iolinksubindex.ToString();
            }
            
            return hashkey;
        }

        public static string GetHashKey(CWIoLinkCommunication.enumIOLinkDirection direction)
        {
            string hashkey;

            // The PROCESSDATA_ prefix keeps direction keys apart from index keys.
            hashkey = "PROCESSDATA_" + direction.ToString();

            return hashkey;
        }

        /// <summary>
        /// Returns an empty string for any transaction type other than the four handled.
        /// usesubindex only affects index reads and writes: with false, the subindex is dropped so
        /// the key matches a whole-index command.
        /// </summary>
        public static string GetHashKey(CWGenericBase.BaseTransactionInfo info, bool usesubindex)
        {

            string hashkey = "";

            if (info is CWIoLinkCommunication.IOLinkReadProcessDataInfo)
            {
                hashkey = IoLinkBaseCmd.GetHashKey(((CWIoLinkCommunication.IOLinkReadProcessDataInfo)info).IoLinkDirection);
            }
            else if (info is CWIoLinkCommunication.IOLinkWriteOutputProcessDataInfo)
            {
                // An output process-data write carries no direction, so it is keyed as Output to
                // reach the command built for the output direction.
                hashkey = IoLinkBaseCmd.GetHashKey(CWIoLinkCommunication.enumIOLinkDirection.Output);
            }
            else if (info is CWIoLinkCommunication.IOLinkReadTransactionInfo)
            {
                CWIoLinkCommunication.IOLinkReadTransactionInfo iolinkinfo = info as CWIoLinkCommunication.IOLinkReadTransactionInfo;
                hashkey = IoLinkBaseCmd.GetHashKey(iolinkinfo.ReadIndex, usesubindex ? iolinkinfo.ReadSubIndex : (ushort)0);
            }
            else if (info is CWIoLinkCommunication.IOLinkWriteTransactionInfo)
            {
                CWIoLinkCommunication.IOLinkWriteTransactionInfo iolinkinfo = info as CWIoLinkCommunication.IOLinkWriteTransactionInfo;
                hashkey = IoLinkBaseCmd.GetHashKey(iolinkinfo.WriteIndex, usesubindex ? iolinkinfo.WriteSubIndex : (ushort)0);
            }


            return hashkey;
        }

        /// <summary>
        /// Registers under the whole-index key with subindex support left on; m_IoLinkSubIndex
        /// stays 0.
        /// </summary>
        public IoLinkBaseCmd(BaseBo bo, ushort iolinkindex, int var, params int[] vars)
            : base(bo, GetHashKey(iolinkindex, 0), var, vars)
        {

            m_IoLinkIndex = iolinkindex;
        }

        public IoLinkBaseCmd(BaseBo bo, ushort iolinkindex, bool supportssubindex, int var, params int[] vars)
            : base(bo, GetHashKey(iolinkindex, 0), var, vars)
        {

            m_IoLinkIndex = iolinkindex;
            m_SupportsSubIndex = supportssubindex;
        }

        /// <summary>
        /// Registers under the subindex key, so OnTransactionResponse reaches it only in its second
        /// lookup, when no whole-index command is registered.
        /// </summary>
        public IoLinkBaseCmd(BaseBo bo, ushort iolinkindex, byte iolinksubindex, int var, params int[] vars)
            : base(bo, GetHashKey(iolinkindex, iolinksubindex), var, vars)
        {

            m_IoLinkIndex = iolinkindex;
            m_IoLinkSubIndex = iolinksubindex;
        }

        public IoLinkBaseCmd(BaseBo bo, CWIoLinkCommunication.enumIOLinkDirection direction, int var, params int[] vars)
            : base(bo, GetHashKey(direction), var, vars)
        {
            m_IoLinkDirection = direction;
            m_CmdType = enumIOLinkCmdType.ProcessData;
        }

        /// <summary>
        /// Subclasses decode a response here; the base accepts nothing and returns false.
        /// </summary>
        protected virtual bool SetCmdData(byte iosubindex, byte[] response)
        {
            return false;
        }

        /// <summary>
        /// Returning null makes GetWriteTransaction fall back to the whole value, which for this
        /// base class is null too.
        /// </summary>
        protected virtual byte[] GetCmdData(byte iolinksubindex)
        {
            return null;
        }

        /// <summary>
        /// Sealed so the parameterless form always means subindex 0, the whole value; subclasses
        /// override the subindex form instead.
        /// </summary>
        protected sealed override byte[] GetCmdData()
        {
            return GetCmdData(0);
        }


        /// <summary>
        /// ReadWrite commands read their index and subindex; all others read the process data of
        /// their direction.
        /// </summary>
        public override CWGenericBase.BaseTransactionInfo GetReadTransaction(string commref)
        {
            CWGenericBase.BaseTransactionInfo transaction = null;

            if (m_CmdType == enumIOLinkCmdType.ReadWrite)
            {
                transaction = CWIoLinkCommunication.IOLinkReadTransactionInfo.MakeReadTransaction(commref,
                                                                                                 m_IoLinkIndex,
                                                                                                 m_IoLinkSubIndex
                                                                                                 );
            }
            else
            {
                transaction = CWIoLinkCommunication.IOLinkReadProcessDataInfo.MakeReadTransaction(commref,
                                                                                                  m_IoLinkDirection
                                                                                                  );
            }

            return transaction;
            
        }

        /// <summary>
        /// Like the single-argument form, but also stamps the transaction type, for example ONLINE.
        /// The business object's response handler uses that type to decide which datasets receive
        /// the answer.
        /// </summary>
        public CWGenericBase.BaseTransactionInfo GetReadTransaction(string commref, CWBaseDefinitions.TRANSACTION_TYPE type)
        {
            CWGenericBase.BaseTransactionInfo transaction = null;

            if (m_CmdType == enumIOLinkCmdType.ReadWrite)
            {
                transaction = CWIoLinkCommunication.IOLinkReadTransactionInfo.MakeReadTransaction(commref,
                                                                                                 m_IoLinkIndex,
                                                                                                 m_IoLinkSubIndex
                                                                                                 );
                transaction.Type = type;
            }
            else
            {
                transaction = CWIoLinkCommunication.IOLinkReadProcessDataInfo.MakeReadTransaction(commref,
                                                                                                  m_IoLinkDirection
                                                                                                  );
                transaction.Type = type;
            }

            return transaction;
        }

        /// <summary>
        /// The short overloads default the dataset to the command's own Dataset and the variable to
        /// null, which means the whole value at the command's subindex.
        /// </summary>
        public override CWGenericBase.BaseTransactionInfo GetWriteTransaction(string commref)
        {
            return GetWriteTransaction(commref, Dataset);

        }

        public CWGenericBase.BaseTransactionInfo GetWriteTransaction(string commref, CWBaseDefinitions.DATASET dataset)
        {
            return GetWriteTransaction(commref, dataset, null);

        }

        public CWGenericBase.BaseTransactionInfo GetWriteTransaction(string commref, int? varid)
        {
            return GetWriteTransaction(commref, Dataset, varid);

        }

        public CWGenericBase.BaseTransactionInfo GetWriteTransaction(string commref, CWBaseDefinitions.DATASET dataset,int? varid)
        {
            // Stays null for process-data commands; only ReadWrite commands produce a write.
            CWGenericBase.BaseTransactionInfo transaction = null;

            if (m_CmdType == enumIOLinkCmdType.ReadWrite)
            {
                byte subindex =  m_IoLinkSubIndex;
                byte? requestsubindex = null;
                byte[] cmddata = null;

                if (varid != null && m_IoLinkSubIndex == 0)
                {
                    // A variable id selects its subindex. Ids not in VarList, or single-variable
                    // commands, give 0, which means the whole value. A command built with its own
                    // subindex keeps that subindex.
                    subindex = GetIoLinkSubIndex((int)varid);
                }

                // Dataset is switched temporarily so the GetObject calls inside GetCmdData read
                // the requested dataset. The lock keeps other code holding LockObject from running
                // against the switched value, and finally restores it even if packing throws.
                lock (LockObject)
                {
                    if (dataset != Dataset)
                    {
                        CWBaseDefinitions.DATASET orgdataset = Dataset;
                        Dataset = dataset;
                        try
                        {
                            cmddata = GetCmdData(subindex);
                            if (cmddata == null)
                            {
                                cmddata = GetCmdData();
                            }
                        }
                        finally
                        {
                            Dataset = orgdataset;
                        }
                    }
                    else
                    {
                        cmddata = GetCmdData(subindex);
                        if (cmddata == null)
                        {
                            cmddata = GetCmdData();
                        }
                    }
                }

                // Example: subindex 3 on a command that cannot address subindexes is sent as
                // subindex 0 with request subindex 3, carrying the bytes GetCmdData(3) built.
                if (subindex > 0 && m_SupportsSubIndex == false)
                {
                    requestsubindex = subindex;
                    subindex = 0;

                }

                transaction = MakeWriteTransaction(commref, subindex, cmddata, requestsubindex);

            }

            return transaction;
        }

        /// <summary>
        /// Overridable so subclasses can build a different write transaction from the same index,
        /// subindex and data.
        /// </summary>
        protected virtual CWGenericBase.BaseTransactionInfo MakeWriteTransaction(string commref, byte subindex, byte[] data, byte? requestsubindex)
        {
            return CWIoLinkCommunication.IOLinkWriteTransactionInfo.MakeWriteTransaction(commref,
                                                                                         m_IoLinkIndex,
                                                                                         subindex,
                                                                                         data,
                                                                                         requestsubindex
                                                                                         );
        }

        /// <summary>
        /// Only error-free responses are decoded. Process-data responses always use subindex 0,
        /// while a read response passes on its own subindex cast to a byte.
        /// </summary>
        protected override bool SetCmdData(CWGenericBase.BaseTransactionInfo info)
        {
            bool cmdset = false;

            if (info.CommError == CW.Communication.Lib.Iolink.enumCommError.CommErrorIsOk)
            {
                byte[] cmddata = null;
                byte subindex = 0;
                if (info is CWIoLinkCommunication.IOLinkReadTransactionInfo)
                {
                    CWIoLinkCommunication.IOLinkReadTransactionInfo iolinkinfo = info as CWIoLinkCommunication.IOLinkReadTransactionInfo;
                    subindex = (byte)iolinkinfo.ReadSubIndex;
                    cmddata = iolinkinfo.DataResponse;
                }
                else
                {
                    CWIoLinkCommunication.IOLinkReadProcessDataInfo iolinkinfo = info as CWIoLinkCommunication.IOLinkReadProcessDataInfo;
                    cmddata = iolinkinfo.DataResponse;
                }

                // A response without data leaves the variables untouched and returns false.
                if (cmddata != null)
                {
                    cmdset = SetCmdData(subindex, cmddata);
                }
            }

            return cmdset;
        }

        public override bool OnWriteTransactionResponse(CWGenericBase.BaseTransactionInfo info)
        {
            bool recalc = base.OnWriteTransactionResponse(info);

            // The copy into the application dataset only happens when the base reports success,
            // the response is an index write, and the command works on the parameter dataset.
            if (recalc && 
                info is CWIoLinkCommunication.IOLinkWriteTransactionInfo &&
                Dataset == CW.Communication.Lib.Base.BaseDefinitions.DATASET.DS_PARAMETER)
            {
                CWIoLinkCommunication.IOLinkWriteTransactionInfo iotrans = (CWIoLinkCommunication.IOLinkWriteTransactionInfo)info;
                // RequestSubIndex 0 means the whole value was written, so all variables are
                // copied. Otherwise only the variable at that subindex is copied; without a
                // request subindex, a write to another subindex than the command's own wrote
                // only the variable at the write subindex.
                if (iotrans.RequestSubIndex == 0)
                {
                    foreach (int varid in VarList)
                    {
                        CWGenericDataType dt = Bo.GetObject(CWBaseDefinitions.DATASET.DS_APPLICATION, varid);
                        CWGenericDataType dtparam = Bo.GetObject(CWBaseDefinitions.DATASET.DS_PARAMETER, varid);

                        if (dt != null && dtparam != null)
                        {
                            dt.Value = dtparam.Value;
                        }
                    }
                }
                else
                {
                    
                    // Worked cases with VarList [10, 11, 12] and own subindex 0. Request subindex
                    // 2 copies only 11. No request subindex with write subindex 3 copies only 12.
                    // No request subindex with write subindex 0 passes null and copies all three.
                    // An out-of-range subindex yields null, and nothing is copied.
                    List<int> varlist = GetIoLinkSubIndexVarList(iotrans.RequestSubIndex ?? (iotrans.WriteSubIndex != m_IoLinkSubIndex ? (byte?)iotrans.WriteSubIndex : null));
                    if (varlist != null)
                    {
                        foreach (int varid in varlist)
                        {
                            CWGenericDataType dt = Bo.GetObject(CWBaseDefinitions.DATASET.DS_APPLICATION, varid);
                            CWGenericDataType dtparam = Bo.GetObject(CWBaseDefinitions.DATASET.DS_PARAMETER, varid);

                            if (dt != null && dtparam != null)
                            {
                                dt.Value = dtparam.Value;
                            }
                        }

                    }
                    
                }
            }

            return recalc;
        }

        /// <summary>
        /// A variable's subindex is its 1-based position in VarList; for example, 12 in [10, 11,
        /// 12] gives 3. A single-variable command, or an id not in the list, gives 0.
        /// </summary>
        public virtual byte GetIoLinkSubIndex(int varid)
        {
            byte subindex = 0;
            if (VarList.Count > 1)
            {
                for (int i =0; i<VarList.Count;i++)
                {
                    if (VarList[i] == varid)
                    {
                        subindex = (byte)(i + 1);
                        break;
                    }
                }

            }
            return subindex;
        }

        /// <summary>
        /// Inverse of GetIoLinkSubIndex. Null returns VarList itself, 1 to Count returns a
        /// one-element list with the variable at that position, and 0 or anything beyond Count
        /// returns null.
        /// </summary>
        public virtual List<int> GetIoLinkSubIndexVarList(byte? subindex)
        {
            List<int> list = null;

            if (subindex == null)
            {
                list = VarList;
            }
            else if (subindex > 0 && subindex <= VarList.Count)
            {
                list = new List<int>();
                list.Add(VarList[subindex.Value - 1]);
            }

            return list;
        }


        public ushort IoLinkIndex
        {
            get
            {
                return m_IoLinkIndex;
            }
        }

        public bool SupportsSubIndex
        {
            get
            {
                return m_SupportsSubIndex;
            }
        }

        

    }

}
