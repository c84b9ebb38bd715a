/*
 * Brings a window to the front with user32 calls. It keeps no state, so each call joins and leaves
 * the foreground thread's input by itself.
 */
using System;
using System.Runtime.InteropServices;

namespace SmartKey.Common
{
    public static class WindowsHelper
    {
        private const int SW_SHOW = 5;

        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern uint GetWindowThreadProcessId(IntPtr hWnd, IntPtr lpdwProcessId);

        [DllImport("kernel32.dll")]
        private static extern uint GetCurrentThreadId();

        [DllImport("user32.dll")]
        private static extern bool AttachThreadInput(uint idAttach, uint idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr hWnd);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr hWnd, int nCmdShow);

        /// <summary>
        /// Brings the window to the front even when another process has the focus, by joining
        /// that window's input thread for the switch.
        /// </summary>
        public static void SetWindowToFront_PCM(IntPtr hwnd)
        {
            // Only the thread id is needed, so no process id buffer is passed.
            uint foregroundThread = GetWindowThreadProcessId(GetForegroundWindow(), IntPtr.Zero);
            uint currentThread = GetCurrentThreadId();
            // No attach is tried when this thread already owns the foreground window; attached
            // records success, so only a real attach is undone.
            bool attached = foregroundThread != currentThread && AttachThreadInput(currentThread, foregroundThread, true);
            // SW_SHOW shows the window at its current size and position, so a minimized window
            // stays minimized.
            ShowWindow(hwnd, SW_SHOW);
            SetForegroundWindow(hwnd);
            if (attached)
            {
                AttachThreadInput(currentThread, foregroundThread, false);
            }
        }
    }
}
