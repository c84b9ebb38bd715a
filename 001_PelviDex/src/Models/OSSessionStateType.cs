/*
 * Kinds of operating-system session change, numbered one to nine, with Unknown given the value
 * ten.
 */
namespace PelviDex.Models
{
    public enum OSSessionStateType
    {
        ConsoleConnect = 1,
        ConsoleDisconnect = 2,
        RemoteConnect = 3,
        RemoteDisconnect = 4,
        SessionLogon = 5,
        SessionLogoff = 6,
        SessionLock = 7,
        SessionUnlock = 8,
        SessionRemoteControl = 9,
        Unknown = 10
    }
}
