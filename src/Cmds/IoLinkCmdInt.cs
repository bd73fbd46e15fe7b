/*
 * Moves one integer device variable, position 0 of the base class's variables, to and from a
 * two-byte payload with HighByte at index 0 and LowByte at index 1.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.General;

using FDTGenericBaseCs.CW;
using CW.Communication.Lib.Iolink;

namespace SELBERO.PROTOCOL.IOLINK.Cmds
{
    [ComVisible(false)]
    public class IoLinkCmdInt : IoLinkBaseCmd
    {
        #region Constructors
        public IoLinkCmdInt(
            BaseBo bo,
            ushort iolinkindex,
            int var)
            : base(bo, iolinkindex, var)
        {
        }
        #endregion

        #region Public Aspects
        #endregion

        #region Protected Aspects
        protected override byte[] GetCmdData(byte iolinksubindex)
        {
            byte[] data = null;
            CWGenericDataType cVariable = null;

            // The buffer is allocated before the lookup, so a missing variable still yields two
            // zero bytes rather than null.
            data = new byte[2];
            cVariable = GetObject(0);
            if (cVariable != null)
            {
                int cValue = (int)cVariable.Int;

                data[0] = ToolFunctions.HighByte(cValue);
                data[1] = ToolFunctions.LowByte(cValue);
            }

            return data;
        }
        protected override bool SetCmdData(byte iolinksubindex, byte[] response)
        {
            bool bOk = false;

            if ((response != null) && (response.Length >= 2))
            {
                CWGenericDataType cObject = null;
                cObject = GetObject(0);
                if (cObject != null)
                {
                    // Bytes 0 and 1 are combined in the order GetCmdData writes them; the result
                    // is stored as a number, not text, and any further bytes are ignored.
                    cObject.Value = ToolFunctions.MakeWord(response[0], response[1]);
                    bOk = true;
                }
            }

            return bOk;
        }
        #endregion
    }
}
