/*
 * Decodes a device identification response into up to ten device variables, each written only when
 * the base class resolves it through GetObject. Variable positions 0 to 9 follow the order of the
 * variable arguments passed to the base constructor, and the response is read at fixed byte
 * offsets. Identifiers are written as both decimal and 0x-prefixed hexadecimal text, timings and
 * data widths as decoded numbers, and SIO support as a 0 or 1 byte. The method reports success
 * whenever the response is long enough, even if no variable was found.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.General;

using FDTGenericBaseCs.CW;
using CW.Communication.Lib.Iolink;

namespace SELBERO.PROTOCOL.IOLINK.Cmds
{
    [ComVisible(false)]
    public class IoLinkCmdIdParameter : IoLinkBaseCmd
    {
        #region Private Consts
        /// <summary>
        /// Positions passed to GetObject; they match the order of the variable arguments in the
        /// constructor, so reordering either one breaks the mapping.
        /// </summary>
        private const int CVARVENDORID = 0;
        private const int CVARVENDORIDHEX = 1;
        private const int CVARDEVICEID = 2;
        private const int CVARDEVICEIDHEX = 3;
        private const int CVARIOLINKPROTOCOLVERSION = 4;
        private const int CVARIOLINKMINCYCLETIME = 5;
        private const int CVARIOLINKMASTERCYCLETIME = 6;
        private const int CVARIOLINKDATAINPUT = 7;
        private const int CVARIOLINKDATAOUTPUT = 8;
        private const int CVARIOLINKSIOSUPPORT = 9;

        /// <summary>
        /// Despite the name, these values are used as byte offsets into the response array, not
        /// sent as subindices.
        /// </summary>
        private const byte CSUBINDEX_IOLINKMASTERCYCLETIME = 1;
        private const byte CSUBINDEX_IOLINKMINCYCLETIME = 2;
        private const byte CSUBINDEX_IOLINKPROTOCOLVERSION = 4;
        private const byte CSUBINDEX_IOLINKDATAINPUT = 5;
        private const byte CSUBINDEX_IOLINKDATAOUTPUT = 6;

        /// <summary>
        /// Vendor ID spans offsets 7-8 and device ID 9-11; the highest offset read is 11, inside
        /// the 16-byte minimum.
        /// </summary>
        private const byte CSUBINDEX_VENDOR_ID1 = 7;
        private const byte CSUBINDEX_VENDOR_ID2 = 8;
        private const byte CSUBINDEX_DEVICE_ID1 = 9;
        private const byte CSUBINDEX_DEVICE_ID2 = 10;
        private const byte CSUBINDEX_DEVICE_ID3 = 11;
        private const byte CSUBINDEX_FUNCTION_ID1 = 12;
        private const byte CSUBINDEX_FUNCTION_ID2 = 13;
        #endregion
        #region Constructors
        public IoLinkCmdIdParameter(
            BaseBo bo,
            ushort iolinkindex,
            int varvendorid,
            int varvendoridhex,
            int vardeviceid,
            int vardeviceidhex,
            int variolinkprotocolversion,
            int variolinkmincycletime,
            int variolinkmastercycletime,
            int variolinkdatainput,
            int variolinkdataoutput,
            int variolinksiosupport)
            : base(bo, iolinkindex, varvendorid,
            varvendoridhex,
                vardeviceid,
                vardeviceidhex,
                variolinkprotocolversion,
                variolinkmincycletime,
                variolinkmastercycletime,
                variolinkdatainput,
                variolinkdataoutput,
                variolinksiosupport)
        {
        }
        #endregion

        #region Public Aspects
        #endregion

        #region Protected Aspects
        /// <summary>
        /// Requires at least 16 bytes; a shorter or null response changes nothing and gives false.
        /// </summary>
        protected override bool SetCmdData(byte iolinksubindex, byte[] response)
        {
            bool bOk = false;

            // Anything shorter than 16 bytes is rejected before any variable is touched, so a
            // truncated reply updates nothing.
            if ((response != null) && (response.Length >= 16))
            {
                int nValue = 0;
                long lValue = 0;
                string sValue = "";
                byte bValue = 0;
                float fValue = 0;
                CWGenericDataType cObject = null;

                {
                        {
                            // 16bit 
                            nValue = ToolFunctions.MakeWord(response[CSUBINDEX_VENDOR_ID1], response[CSUBINDEX_VENDOR_ID2]);
                            // The 16-bit vendor ID from bytes 7 and 8 is written twice: as decimal
                            // text and as 0x-prefixed four-digit hex.
                            cObject = GetObject(CVARVENDORID);
                            if (cObject != null)
                            {
                                cObject.Value = nValue.ToString();
                            }

                            cObject = GetObject(CVARVENDORIDHEX);
                            if (cObject != null)
                            {
                                cObject.Value = "0x" + nValue.ToString("X4");
                            }

                            // 24bit 
                            lValue = ToolFunctions.MakeDWord(ToolFunctions.MakeWord(0, response[CSUBINDEX_DEVICE_ID1]),
                                ToolFunctions.MakeWord(response[CSUBINDEX_DEVICE_ID2], response[CSUBINDEX_DEVICE_ID3]));

                            // The device ID combines a zero with the three ID bytes, giving a
                            // value printed in decimal and as six hex digits.
                            cObject = GetObject(CVARDEVICEID);
                            if (cObject != null)
                            {
                                cObject.Value = lValue.ToString();
                            }

                            cObject = GetObject(CVARDEVICEIDHEX);
                            if (cObject != null)
                            {
                                cObject.Value = "0x" + lValue.ToString("X6");
                            }

                            // "IOLINKPROTOCOLVERSION"
                            cObject  = GetObject(CVARIOLINKPROTOCOLVERSION);
                            if (cObject != null)
                            {
                                // Each nibble of the version byte becomes one digit: 0x11 gives
                                // "11" and then "1.1"; X2 always yields two characters, so both
                                // Substring calls stay in range.
                                bValue = response[CSUBINDEX_IOLINKPROTOCOLVERSION];
                                sValue = bValue.ToString("X2");
                                sValue = sValue.Substring(0, 1) + "." + sValue.Substring(1, 1);
                                cObject.Value = sValue;
                            }

                            // IOLINKMINCYCLETIME
                            cObject = GetObject(CVARIOLINKMINCYCLETIME);
                            if (cObject != null)
                            {
                                bValue = response[CSUBINDEX_IOLINKMINCYCLETIME];
                                // Only the low six bits count and are divided by ten: byte 0x64
                                // keeps 0x24 = 36, shown as "3.6"; the upper two bits are ignored.
                                fValue = (bValue & 0x3F) / (10f);
                                cObject.Value = fValue.ToString("0.0");
                            }

                            // IOLINKMASTERCYCLETIME
                            cObject = GetObject(CVARIOLINKMASTERCYCLETIME);
                            if (cObject != null)
                            {
                                // Decoded the same way as the minimum cycle time, but from offset
                                // 1.
                                bValue = response[CSUBINDEX_IOLINKMASTERCYCLETIME];
                                fValue = (bValue & 0x3F) / (10f);
                                cObject.Value = fValue.ToString("0.0");
                            }

                            // IOLINKDATAINPUT
                            cObject = GetObject(CVARIOLINKDATAINPUT);
                            if (cObject != null)
                            {
                                // With bit 7 clear the low five bits are the width directly (0x05
                                // gives 5); with bit 7 set the width is (low five bits + 1) * 8,
                                // so 0x81 gives 16.
                                if (ToolFunctions.GetBit(response[CSUBINDEX_IOLINKDATAINPUT], 7) == 0)
                                {
                                    nValue = response[CSUBINDEX_IOLINKDATAINPUT] & 0x1F;
                                }
                                else
                                {
                                    nValue = ((response[CSUBINDEX_IOLINKDATAINPUT] & 0x1F) + 1) * 8;
                                }
                                cObject.Value = nValue.ToString();
                            }

                            // IOLINKDATAOUTPUT
                            cObject = GetObject(CVARIOLINKDATAOUTPUT);
                            if (cObject != null)
                            {
                                // Decoded like the input data width, e.g. 0x81 gives 16.
                                bValue = response[CSUBINDEX_IOLINKDATAOUTPUT];
                                nValue = ToolFunctions.GetBit(bValue, 7) == 0 ? (bValue & 0x1F) : ((bValue & 0x1F) + 1) * 8;
                                cObject.Value = nValue.ToString();
                            }

                            // IOLINKSIOSUPPORT
                            cObject = GetObject(CVARIOLINKSIOSUPPORT);
                            if (cObject != null)
                            {
                                // SIO support is bit 6 (0x40) of the same byte as the input data
                                // width, so 0x45 gives 1 here and width 5 above; the value is
                                // stored as a byte, not text.
                                bValue = (byte)((response[CSUBINDEX_IOLINKDATAINPUT] & 0x40) == 0 ? 0 : 1);
                                cObject.Value = bValue;
                            }
                        }
                }
                // Success does not depend on any variable being found; a missing variable is
                // skipped silently.
                bOk = true;
            }

            return bOk;
        }
        #endregion
    }
}
