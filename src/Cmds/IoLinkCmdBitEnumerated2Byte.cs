/*
 * Packs sixteen on/off variables into two IO-Link bytes: variables 0 to 7 go to bits 0 to 7 of the
 * second byte, and variables 8 to 15 go to the first byte. Reads unpack with the same layout.
 * Single-bit writes behave like the one-byte variant, either as a lone 0/1 byte or as both bytes
 * rebuilt from the application dataset with one bit from the dataset being written.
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
    public class IoLinkCmdBitEnumerated2Byte : IoLinkBaseCmd
    {
        /// <summary>
        /// Registered under the whole-index key; variable varbitn is reachable as subindex n+1,
        /// from 1 to 16.
        /// </summary>
        public IoLinkCmdBitEnumerated2Byte(BaseBo bo,
                                           ushort iolinkindex,
                                           int varbit0,
                                           int varbit1,
                                           int varbit2,
                                           int varbit3,
                                           int varbit4,
                                           int varbit5,
                                           int varbit6,
                                           int varbit7,
                                           int varbit8,
                                           int varbit9,
                                           int varbit10,
                                           int varbit11,
                                           int varbit12,
                                           int varbit13,
                                           int varbit14,
                                           int varbit15,
                                           bool supportssubindex = true
                                           )
            : base(bo, iolinkindex, supportssubindex, varbit0, varbit1, varbit2, varbit3, varbit4, varbit5, varbit6, varbit7, varbit8, varbit9, varbit10, varbit11, varbit12, varbit13, varbit14, varbit15)
        {


        }

        protected override byte[] GetCmdData(byte iolinksubindex)
        {
            byte[] cmddata = null;
            CWGenericDataType vardata = null;
            byte i;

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
                case 9:
                case 10:
                case 11:
                case 12:
                case 13:
                case 14:
                case 15:
                case 16:
                    // With subindex support, one bit is sent alone in one byte; without it, the
                    // full two-byte value has to be sent.
                    if (SupportsSubIndex)
                    {
                        cmddata = new byte[1];
                    }
                    else
                    {
                        cmddata = new byte[2];
                    }
                    break;
                default:
                    // Anything outside 1 to 16, including 0, is a whole-value write.
                    cmddata = new byte[2];
                    iolinksubindex = 0;
                    break;
            }

            if (iolinksubindex == 0)
            {
                for (i = 0; i < 8; i++)
                {

                    vardata = GetObject(i);
                    if (vardata != null)
                    {

                        // Example: variable 3 set lands in bit 3 of cmddata[1], and variable 11
                        // set lands in bit 3 of cmddata[0].
                        ToolFunctions.PutBit(ref cmddata[1], i, (byte)vardata.Int);
                    }
                }
                for (i = 0; i < 8; i++)
                {

                    vardata = GetObject(i + 8);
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
                    // Example: subindex 10 addresses variable 9, so the second loop takes bit 1 of
                    // cmddata[0] from the dataset being written; all other fifteen bits come from
                    // the application dataset.
                    for(i=0;i<8;i++)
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
                            ToolFunctions.PutBit(ref cmddata[1], i, (byte)vardata.Int);
                        }
                    }

                    for (i = 0; i < 8; i++)
                    {

                        if (i+8 == (byte)(iolinksubindex - 1))
                        {
                            vardata = GetObject(i+8);
                        }
                        else
                        {
                            vardata = GetObject(CWBaseDefinitions.DATASET.DS_APPLICATION, i+8);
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
        /// Needs at least two bytes; shorter responses change nothing and give false. The
        /// subindex is ignored.
        /// </summary>
        protected override bool SetCmdData(byte iolinksubindex, byte[] response)
        {
            bool cmdset = false;

            if (response != null && response.Length >= 2)
            {
                CWGenericDataType vardata = null;

                // Same layout as writing: response[1] fills variables 0 to 7 and response[0] fills
                // variables 8 to 15; bytes past the second are ignored.
                for (byte i = 0; i < 8; i++)
                {
                    vardata = GetObject(i);
                    if (vardata != null)
                    {
                        vardata.Value = ToolFunctions.GetBit(response[1], i);
                    }
                }
                for (byte i = 0; i < 8; i++)
                {
                    vardata = GetObject(i+8);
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
