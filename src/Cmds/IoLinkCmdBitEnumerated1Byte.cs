/*
 * Packs eight on/off variables into one IO-Link byte, variable n going to bit n, and unpacks a
 * read response the same way. A single-bit write either sends a lone 0/1 byte to subindex n+1 or,
 * when the device takes no subindexes, rebuilds the whole byte from the application dataset with
 * only that bit taken from the dataset being written.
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
    public class IoLinkCmdBitEnumerated1Byte : IoLinkBaseCmd
    {
        /// <summary>
        /// Registered under the whole-index key; variable varbitn is reachable as subindex n+1.
        /// </summary>
        public IoLinkCmdBitEnumerated1Byte(BaseBo bo,
                                           ushort iolinkindex,
                                           int varbit0,
                                           int varbit1,
                                           int varbit2,
                                           int varbit3,
                                           int varbit4,
                                           int varbit5,
                                           int varbit6,
                                           int varbit7,
                                           bool supportssubindex = true
                                           )
            : base(bo, iolinkindex, supportssubindex, varbit0, varbit1, varbit2, varbit3, varbit4, varbit5, varbit6, varbit7)
        {


        }

        protected override byte[] GetCmdData(byte iolinksubindex)
        {
            byte[] cmddata = null;
            CWGenericDataType vardata = null;
            byte i;

            // Subindexes 1 to 8 address one bit; anything else, including 0, is treated as a
            // whole-byte write. Both cases need a single byte.
            switch (iolinksubindex)
            {
                case 1:
                case 2:
                case 3:
                case 4:
                case 5:
                case 6:
                case 7:
                case 8:
                    cmddata = new byte[1];
                    break;
                default:
                    cmddata = new byte[1];
                    iolinksubindex = 0;
                    break;
            }

            if (iolinksubindex == 0)
            {
                // A variable that cannot be found leaves its bit at 0.
                for (i = 0; i < 8; i++)
                {

                    vardata = GetObject(i);
                    if (vardata != null)
                    {

                        ToolFunctions.PutBit(ref cmddata[0], i, (byte)vardata.Int);
                    }
                }
            }
            else
            {
                if (SupportsSubIndex)
                {
                    vardata = GetObject(iolinksubindex - 1);
                    if (vardata != null)
                    {
                        // Any nonzero value sends 1.
                        cmddata[0] = (byte)(vardata.Int == 0 ? 0 : 1);
                    }
                }
                else
                {
                    // Example: subindex 3 without subindex support takes bit 2 from the dataset
                    // being written and bits 0, 1 and 3 to 7 from the application dataset, which
                    // IoLinkBaseCmd refreshes after successful parameter writes.
                    for (i = 0; i < 8; i++)
                    {

                        if (i == (byte)(iolinksubindex - 1))
                        {
                            vardata = GetObject(i);
                        }
                        else
                        {
                            vardata = GetObject(CWBaseDefinitions.DATASET.DS_APPLICATION, i);
                        }



                        if (vardata != null)
                        {
                            ToolFunctions.PutBit(ref cmddata[0], i, (byte)vardata.Int);
                        }
                    }
                }
            }

            return cmddata;
        }

        /// <summary>
        /// Returns true once the bits are taken. The subindex is ignored and all eight bits are
        /// taken from the first byte.
        /// </summary>
        protected override bool SetCmdData(byte iolinksubindex, byte[] response)
        {
            bool cmdset = false;

            if (response != null && response.Length >= 1)
            {
                CWGenericDataType vardata = null;

                for (byte i = 0; i < 8; i++)
                {
                    vardata = GetObject(i);
                    if (vardata != null)
                    {
                        vardata.Value = ToolFunctions.GetBit(response[0], i);
                    }
                }
                cmdset = true;
            }

            return cmdset;
        }
    }


}
