// Stand-in for the base communication library (CW.Communication.Lib.Base): the enums of
// BaseDefinitions that the IO-Link layer uses.
namespace CW.Communication.Lib.Base
{
    public class BaseDefinitions
    {
        public enum DATASET
        {
            DS_PARAMETER,
            DS_APPLICATION,
            DS_ONLINE,
        }

        public enum FDT_STATE
        {
            StateOffline,
            StateOnline,
        }

        public enum TBLOCK_STATE
        {
            Started,
            Finished,
            Aborted,
        }

        public enum TRANSACTION_TYPE
        {
            READ,
            WRITE,
            ONLINE,
            UPLOAD,
            DOWNLOAD,
        }
    }
}
