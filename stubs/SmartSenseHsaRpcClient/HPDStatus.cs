// Stand-in for the maker's presence-sensor client library (SmartSenseHsaRpcClient), which can't
// be had here: the presence status values its service writes.
namespace Evritra.SmartSenseHsaRpcClient.XModule.Model
{
    public enum HPDStatus
    {
        System_Lock = 1,
        SCRIPT_NOBODY = 4
    }
}
