/*
 * Converts one device variable between its decimal text and a four-byte payload laid out as
 * HighWord then LowWord, each split into HighByte then LowByte. Reading reverses that layout and
 * stores the result as decimal text again.
 */
using System;
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.General;

using FDTGenericBaseCs.CW;
using CW.Communication.Lib.Iolink;

namespace SELBERO.PROTOCOL.IOLINK.Cmds
{
    [ComVisible(false)]
    public class IoLinkCmdLong : IoLinkBaseCmd
    {
        #region Constructors
        public IoLinkCmdLong(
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

            // Allocated up front, so with no variable four zero bytes are sent.
            data = new byte[4];
            cVariable = GetObject(0);
            if (cVariable != null)
            {
                // Convert.ToInt64 turns a null string into 0 and throws FormatException or
                // OverflowException for text that is not a 64-bit integer.
                long cValue = Convert.ToInt64(cVariable.String);
                int temp = 0;
                temp = ToolFunctions.HighWord(cValue);
                data[0] = ToolFunctions.HighByte(temp);
                data[1] = ToolFunctions.LowByte(temp);
                temp = ToolFunctions.LowWord(cValue);
                data[2] = ToolFunctions.HighByte(temp);
                data[3] = ToolFunctions.LowByte(temp);
            }

            return data;
        }
        protected override bool SetCmdData(byte iolinksubindex, byte[] response)
        {
            bool bOk = false;

            if ((response != null) && (response.Length >= 4))
            {
                CWGenericDataType cObject = null;
                cObject = GetObject(0);
                if (cObject != null)
                {
                    // Requires at least four bytes; bytes 0-1 form the high word and 2-3 the low
                    // word, and any further bytes are ignored.
                    cObject.Value = ToolFunctions.MakeDWord(
                                        ToolFunctions.MakeWord(response[0], response[1]), 
                                        ToolFunctions.MakeWord(response[2], response[3])).ToString();
                    bOk = true;
                }
            }

            return bOk;
        }
        #endregion
    }
}
