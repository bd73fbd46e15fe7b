using System.Collections.Generic;
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;

using FDTGenericBaseCs.CW;
using CW.Communication.Lib.Iolink;
using CWBaseDefinitions = CW.Communication.Lib.Base.BaseDefinitions;

namespace SELBERO.DTM.Cmds
{
    /// <summary>
    /// A device command over one or more variables of the business object. The variables are
    /// addressed by their slot, their position in VarList; the values come from the current
    /// Dataset.
    /// </summary>
    [ComVisible(false)]
    public class BaseCmd
    {
        private BaseBo m_Bo;
        private List<int> m_VarList = new List<int>();
        private CWBaseDefinitions.DATASET m_Dataset = CWBaseDefinitions.DATASET.DS_PARAMETER;
        private object m_LockObject = new object();

        /// <summary>
        /// Registers the command with the business object under its hash key and under each of
        /// its variable ids.
        /// </summary>
        public BaseCmd(BaseBo bo, string hashkey, int var, params int[] vars)
        {
            m_Bo = bo;
            m_VarList.Add(var);
            m_VarList.AddRange(vars);
            bo.RegisterCmd(this, hashkey);
        }

        #region Public Aspects
        public BaseBo Bo
        {
            get { return m_Bo; }
        }

        public List<int> VarList
        {
            get { return m_VarList; }
        }

        public CWBaseDefinitions.DATASET Dataset
        {
            get { return m_Dataset; }
            set { m_Dataset = value; }
        }

        public object LockObject
        {
            get { return m_LockObject; }
        }

        public virtual BaseTransactionInfo GetReadTransaction(string commref)
        {
            return null;
        }

        public virtual BaseTransactionInfo GetWriteTransaction(string commref)
        {
            return null;
        }

        /// <summary>
        /// Unpacks the answer into the current Dataset.
        /// </summary>
        public bool OnReadTransactionResponse(BaseTransactionInfo info)
        {
            return SetCmdData(info);
        }

        /// <summary>
        /// Unpacks the answer into the given dataset; Dataset is switched under LockObject and
        /// restored afterwards.
        /// </summary>
        public bool OnReadTransactionResponse(CWBaseDefinitions.DATASET dataset, BaseTransactionInfo info)
        {
            lock (m_LockObject)
            {
                CWBaseDefinitions.DATASET orgdataset = m_Dataset;
                m_Dataset = dataset;
                try
                {
                    return SetCmdData(info);
                }
                finally
                {
                    m_Dataset = orgdataset;
                }
            }
        }

        /// <summary>
        /// True when the write went through, that is without a communication error.
        /// </summary>
        public virtual bool OnWriteTransactionResponse(BaseTransactionInfo info)
        {
            return info.CommError == enumCommError.CommErrorIsOk;
        }
        #endregion

        #region Protected Aspects
        /// <summary>
        /// The object of the variable in the given slot, from the current Dataset; null when the
        /// slot is out of range.
        /// </summary>
        protected CWGenericDataType GetObject(int slot)
        {
            return GetObject(m_Dataset, slot);
        }

        protected CWGenericDataType GetObject(CWBaseDefinitions.DATASET dataset, int slot)
        {
            CWGenericDataType datatype = null;
            if (slot >= 0 && slot < m_VarList.Count)
            {
                datatype = m_Bo.GetObject(dataset, m_VarList[slot]);
            }
            return datatype;
        }

        protected virtual byte[] GetCmdData()
        {
            return null;
        }

        protected virtual bool SetCmdData(BaseTransactionInfo info)
        {
            return false;
        }
        #endregion
    }
}
