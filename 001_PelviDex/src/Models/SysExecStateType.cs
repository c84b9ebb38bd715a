/*
 * Execution-state kinds numbered from zero, with Unknown set to minus one.
 */
namespace PelviDex.Models
{
    public enum SysExecStateType
    {
        Display = 0x0,
        System = 0x1,
        AwayMode = 0x2,
        Execution = 0x3,
        Unknown = -1
    }
}
