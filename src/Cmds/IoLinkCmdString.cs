/*
 * Exchanges one device variable as UTF-8 text, either of free length or padded and cut to a fixed
 * byte count given to the second constructor.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;

using FDTGenericBaseCs.CW;
using CW.Communication.Lib.Iolink;

namespace SELBERO.PROTOCOL.IOLINK.Cmds
{
    [ComVisible(false)]
    public class IoLinkCmdString : IoLinkBaseCmd
    {
        /// <summary>
        /// Zero means free length; a positive value fixes the payload size in bytes for both
        /// directions.
        /// </summary>
        private int m_Datalength = 0;

        #region Constructors
        public IoLinkCmdString(
            BaseBo bo,
            ushort iolinkindex,
            int var)
            : base(bo, iolinkindex, var)
        {
        }
        public IoLinkCmdString(
            BaseBo bo, 
            int datalength,
            ushort iolinkindex,
            int var)
            : base(bo, iolinkindex, var)
        {
            m_Datalength = datalength;
        }
        #endregion

        #region Public Aspects
        #endregion

        #region Protected Aspects
        protected override byte[] GetCmdData(byte iolinksubindex)
        {
            byte[] data = null;
            CWGenericDataType cVariable = null;

            cVariable = GetObject(0);
            if (cVariable != null)
            {
                data = UTF8Encoding.UTF8.GetBytes(cVariable.String);
                // The fixed length counts bytes, not characters: "AB" with length 4 becomes 41 42
                // 20 20, and a longer text is cut to its first four bytes.
                if (m_Datalength > 0)
                {
                    byte[] temp_data = data;
                    data = new byte[m_Datalength];
                    for (int i = 0; i < (temp_data.Length < m_Datalength ? temp_data.Length : m_Datalength); i++)
                    {
                        data[i] = temp_data[i];
                    }
                    // Starting at the original length means this loop does nothing when the text
                    // was cut.
                    for (int i = temp_data.Length; i < m_Datalength; i++)
                    {
                        data[i] = (byte)' ';
                    }
                }
            }

            // Null is returned when no variable is found.
            return data;
        }
        protected override bool SetCmdData(byte iolinksubindex, byte[] response)
        {
            bool bOk = false;

            if (response != null)
            {
                CWGenericDataType cObject = null;
                cObject = GetObject(0);
                if (cObject != null)
                {
                    if (m_Datalength == 0)
                    {
                        cObject.Value = UTF8Encoding.UTF8.GetString(response);
                    }
                    else
                    {
                        // Fixed-length replies drop all trailing whitespace, undoing the space
                        // padding; free-length replies keep the text exactly. No length check is
                        // made, so an empty reply gives an empty string.
                        cObject.Value = UTF8Encoding.UTF8.GetString(response).TrimEnd();
                    }
                    bOk = true;
                }
            }

            return bOk;
        }
        #endregion
    }
}
