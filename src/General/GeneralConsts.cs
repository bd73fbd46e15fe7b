/*
 * Holds the message identifiers for upload and download errors as constants shared within this
 * assembly.
 */
using System.Runtime.InteropServices;

using SELBERO.DTM;
using SELBERO.DTM.General;
using SELBERO.DTM.BusinessObject;
using SELBERO.DTM.Communication;

using FDTGenericBaseCs.CW;

namespace SELBERO.PROTOCOL.IOLINK.General
{
    [ComVisible(false)]
    class GeneralConsts
    {
        public const string CMSG_UPLOADERROR = "MsgUploadError";
        public const string CMSG_DOWNLOADERROR = "MsgDownloadError";
    }
}
