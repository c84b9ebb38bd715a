/*
 * Tracks whether the session is locked by handling the static SessionSwitch event from
 * construction until Dispose, and passes every switch on through StateChanged after the flag is
 * set, so handlers already see the new IsLocked value.
 */
using Microsoft.Win32;
using System;

namespace PelviDex.Utils
{
    /// <summary>
    /// The session's lock state, kept from SystemEvents.SessionSwitch.
    /// </summary>
    public class WindowsSession : IDisposable
    {
        /// <summary>
        /// Starts false, so a session that is already locked when this object is built reads as
        /// unlocked until the next lock or unlock; volatile lets IsLocked on any thread see the
        /// handler's latest write.
        /// </summary>
        private volatile bool isLocked = false;

        public event SessionSwitchEventHandler StateChanged;

        public WindowsSession()
        {
            SystemEvents.SessionSwitch += SystemEvents_SessionSwitch;
        }

        private void SystemEvents_SessionSwitch(object sender, SessionSwitchEventArgs e)
        {
            if (e.Reason == SessionSwitchReason.SessionLock)
            {
                isLocked = true;
            }
            else if (e.Reason == SessionSwitchReason.SessionUnlock)
            {
                isLocked = false;
            }
            StateChanged?.Invoke(sender, e);
        }

        public bool IsLocked()
        {
            return isLocked;
        }

        public void Dispose()
        {
            // Without this the static event keeps the instance alive and still calls its handler.
            SystemEvents.SessionSwitch -= SystemEvents_SessionSwitch;
        }
    }
}
