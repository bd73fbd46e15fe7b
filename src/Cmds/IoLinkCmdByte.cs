/*
 * Maps one variable onto a single IO-Link byte, registered either under a whole index or under one
 * subindex.
 */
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
    public class IoLinkCmdByte : IoLinkBaseCmd
    {
        public IoLinkCmdByte(BaseBo bo, ushort iolinkindex, int var)
            : base(bo, iolinkindex, var)
        {


        }

        public IoLinkCmdByte(BaseBo bo, ushort iolinkindex, byte iolinksubindex, int var)
            : base(bo, iolinkindex, iolinksubindex, var)
        {


        }

        /// <summary>
        /// The subindex is ignored: the byte always comes from the one variable, cast to a byte,
        /// and stays 0 if the variable is missing.
        /// </summary>
        protected override byte[] GetCmdData(byte iolinksubindex)
        {
            byte[] cmddata = null;
            CWGenericDataType vardata = null;

            cmddata = new byte[1];
            vardata = GetObject(0);
            if (vardata != null)
            {

                cmddata[0] = (byte)vardata.Int;
            }

            return cmddata;
        }

        /// <summary>
        /// Takes the first byte of the response and ignores the rest. Returns false, setting
        /// nothing, when the response is empty or the variable is missing.
        /// </summary>
        protected override bool SetCmdData(byte iolinksubindex, byte[] response)
        {
            bool cmdset = false;

            if (response != null && response.Length >= 1)
            {
                CWGenericDataType vardata = null;

                vardata = GetObject(0);
                if (vardata != null)
                {
                    vardata.Value = response[0];
                    cmdset = true;
                }
            }

            return cmdset;
        }
    }


}
