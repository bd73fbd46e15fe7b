using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

using SELBERO.DTM.Cmds;
using SELBERO.DTM.Communication;
using SELBERO.DTM.DeviceDescription;
using SELBERO.DTM.Dtm;

using FDTGenericBaseCs.CW;
using CWBaseDefinitions = CW.Communication.Lib.Base.BaseDefinitions;

namespace SELBERO.DTM.BusinessObject
{
    /// <summary>
    /// Holds the device's objects in the parameter, application and, when online variables are
    /// supported, online dataset, and the commands that read and write them.
    /// </summary>
    [ComVisible(false)]
    public class BaseBo : ITransactionCallback
    {
        /// <summary>
        /// The language data file, embedded in the library: one "key=text" a line, where {0} in
        /// the text takes the detail.
        /// </summary>
        private const string CLANGUAGEFILE = "LanguageStrings.txt";

        private string m_DataPath;
        private bool m_SupportOnlineVariables;
        private DeviceDTM m_DTMModule;
        private DeviceComm m_CommModule;
        private List<string> m_ParameterList = new List<string>();
        private Dictionary<CWBaseDefinitions.DATASET, Dictionary<int, CWGenericDataType>> m_Datasets = new Dictionary<CWBaseDefinitions.DATASET, Dictionary<int, CWGenericDataType>>();
        private List<BaseCmd> m_CmdList = new List<BaseCmd>();
        private Dictionary<string, BaseCmd> m_CmdsByHashKey = new Dictionary<string, BaseCmd>();
        private Dictionary<int, BaseCmd> m_CmdsByVar = new Dictionary<int, BaseCmd>();
        private DeviceDescriptorList m_DeviceDescriptorList;

        public BaseBo(string datapath, bool supportonlinevariables)
        {
            m_DataPath = datapath;
            m_SupportOnlineVariables = supportonlinevariables;

            m_Datasets.Add(CWBaseDefinitions.DATASET.DS_PARAMETER, new Dictionary<int, CWGenericDataType>());
            m_Datasets.Add(CWBaseDefinitions.DATASET.DS_APPLICATION, new Dictionary<int, CWGenericDataType>());
            if (supportonlinevariables)
            {
                m_Datasets.Add(CWBaseDefinitions.DATASET.DS_ONLINE, new Dictionary<int, CWGenericDataType>());
            }
        }

        #region Public Aspects
        public string DataPath
        {
            get { return m_DataPath; }
        }

        public bool SupportOnlineVariables
        {
            get { return m_SupportOnlineVariables; }
        }

        public DeviceDTM DTMModule
        {
            get { return m_DTMModule; }
            internal set { m_DTMModule = value; }
        }

        public DeviceComm CommModule
        {
            get { return m_CommModule; }
            internal set { m_CommModule = value; }
        }

        /// <summary>
        /// Names of the parameters that the device DTM lists as its parameters.
        /// </summary>
        public List<string> ParameterList
        {
            get { return m_ParameterList; }
        }

        /// <summary>
        /// The device list, read once on first use.
        /// </summary>
        public DeviceDescriptorList DeviceDescriptors
        {
            get
            {
                if (m_DeviceDescriptorList == null)
                {
                    m_DeviceDescriptorList = GetDeviceDescriptorList();
                }
                return m_DeviceDescriptorList;
            }
        }

        /// <summary>
        /// Adds an object with its own value to every dataset of this business object.
        /// </summary>
        public void AddObject(int id, string name, object value)
        {
            foreach (Dictionary<int, CWGenericDataType> objects in m_Datasets.Values)
            {
                objects.Add(id, new CWGenericDataType(name, value));
            }
        }

        /// <summary>
        /// Null when the dataset does not hold the object.
        /// </summary>
        public CWGenericDataType GetObject(CWBaseDefinitions.DATASET dataset, int id)
        {
            CWGenericDataType datatype = null;
            Dictionary<int, CWGenericDataType> objects = null;

            if (m_Datasets.TryGetValue(dataset, out objects))
            {
                objects.TryGetValue(id, out datatype);
            }
            return datatype;
        }

        public BaseCmd GetCmd(int id)
        {
            BaseCmd cmd = null;
            m_CmdsByVar.TryGetValue(id, out cmd);
            return cmd;
        }

        public BaseCmd GetCmd(string hashkey)
        {
            BaseCmd cmd = null;
            m_CmdsByHashKey.TryGetValue(hashkey, out cmd);
            return cmd;
        }

        /// <summary>
        /// Sets the value; false when the dataset does not hold the object.
        /// </summary>
        public virtual bool WriteGUIValue(CWBaseDefinitions.DATASET enDataSet, int ObjectId, object Value)
        {
            CWGenericDataType datatype = GetObject(enDataSet, ObjectId);
            if (datatype != null)
            {
                datatype.Value = Value;
            }
            return datatype != null;
        }

        /// <summary>
        /// Reads every command from the device; false when a request was refused.
        /// </summary>
        public bool Upload()
        {
            return RunTransactionBlock(CWBaseDefinitions.TRANSACTION_TYPE.UPLOAD);
        }

        /// <summary>
        /// Writes every command to the device; false when a request was refused.
        /// </summary>
        public bool Download()
        {
            return RunTransactionBlock(CWBaseDefinitions.TRANSACTION_TYPE.DOWNLOAD);
        }

        public virtual void OnTransactionBlockStateChange(TransactionBlock TBlock, CWBaseDefinitions.TBLOCK_STATE blockState)
        {
        }

        public virtual void OnTransactionResponse(BaseTransactionInfo TInfo)
        {
        }
        #endregion

        #region Protected Aspects
        protected virtual DeviceDescriptorList GetDeviceDescriptorList()
        {
            return new DeviceDescriptorList(m_DataPath, null, true);
        }

        /// <summary>
        /// The text stored under key in the language data file, with the detail filled in; the key
        /// itself when the file has no such text.
        /// </summary>
        protected string GetLangStringMsg(string key, string detail)
        {
            string text = key;
            using (Stream stream = typeof(BaseBo).Assembly.GetManifestResourceStream(CLANGUAGEFILE))
            using (StreamReader reader = new StreamReader(stream))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    if (line.StartsWith(key + "="))
                    {
                        text = line.Substring(key.Length + 1);
                        break;
                    }
                }
            }
            return string.Format(text, detail);
        }
        #endregion

        #region Internal Aspects
        internal void RegisterCmd(BaseCmd cmd, string hashkey)
        {
            m_CmdList.Add(cmd);
            m_CmdsByHashKey[hashkey] = cmd;
            foreach (int varid in cmd.VarList)
            {
                m_CmdsByVar[varid] = cmd;
            }
        }
        #endregion

        /// <summary>
        /// Sends each command once, in the order they were made, with the block's type and this
        /// object as callback. A null write is skipped; a refused request aborts the block.
        /// </summary>
        private bool RunTransactionBlock(CWBaseDefinitions.TRANSACTION_TYPE type)
        {
            bool bOk = true;
            TransactionBlock block = new TransactionBlock(type);

            OnTransactionBlockStateChange(block, CWBaseDefinitions.TBLOCK_STATE.Started);
            foreach (BaseCmd cmd in m_CmdList)
            {
                BaseTransactionInfo info = type == CWBaseDefinitions.TRANSACTION_TYPE.UPLOAD ?
                                           cmd.GetReadTransaction(m_CommModule.CommunicationReference) :
                                           cmd.GetWriteTransaction(m_CommModule.CommunicationReference);
                if (info != null)
                {
                    info.Type = type;
                    if (!m_CommModule.TransactionRequest(info, this))
                    {
                        bOk = false;
                        break;
                    }
                }
            }
            OnTransactionBlockStateChange(block, bOk ? CWBaseDefinitions.TBLOCK_STATE.Finished : CWBaseDefinitions.TBLOCK_STATE.Aborted);

            return bOk;
        }
    }
}
