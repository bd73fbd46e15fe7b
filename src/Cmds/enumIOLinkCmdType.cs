/*
 * Distinguishes read/write commands from process data commands with fixed values.
 */
namespace SELBERO.PROTOCOL.IOLINK.Cmds
{
    public enum enumIOLinkCmdType
    {
        ReadWrite = 0,
        ProcessData = 1,
    }
}
