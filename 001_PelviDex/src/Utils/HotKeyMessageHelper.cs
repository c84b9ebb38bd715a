using PluginAPI;
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace PelviDex.Utils
{
    /// <summary>
    /// Play/pause keys for the players, and the command line that special players take instead.
    /// </summary>
    public static class HotKeyMessageHelper
    {
        private const uint WM_KEYDOWN = 0x0100;
        private const uint WM_KEYUP = 0x0101;
        private const uint KEYEVENTF_KEYUP = 0x0002;
        private const byte VK_SPACE = 0x20;
        private const byte VK_CONTROL = 0x11;
        private const byte VK_P = 0x50;

        [DllImport("user32.dll")]
        private static extern bool PostMessage(IntPtr hWnd, uint Msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// Runs "&lt;exe path&gt; &lt;arguments&gt;" hidden. The path may hold spaces, so it is
        /// taken up to ".exe" (Process quotes it). True when the process started.
        /// </summary>
        public static bool SendCmdCommand(string cmdLine)
        {
            try
            {
                int exeEnd = cmdLine.IndexOf(".exe", StringComparison.OrdinalIgnoreCase);
                exeEnd = exeEnd < 0 ? cmdLine.IndexOf(' ') : exeEnd + 4;
                string fileName = exeEnd < 0 ? cmdLine : cmdLine.Substring(0, exeEnd);
                string arguments = exeEnd < 0 ? "" : cmdLine.Substring(exeEnd).Trim();
                ProcessStartInfo info = new ProcessStartInfo(fileName, arguments)
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    WindowStyle = ProcessWindowStyle.Hidden
                };
                using (Process process = Process.Start(info))
                {
                    return process != null;
                }
            }
            catch (Exception ex)
            {
                LogHelper.WriteLog("SendCmdCommand error:" + ex.Message);
                return false;
            }
        }

        public static void PostHotKeyMessageSpace(IntPtr hwnd)
        {
            PostMessage(hwnd, WM_KEYDOWN, (IntPtr)VK_SPACE, IntPtr.Zero);
            PostMessage(hwnd, WM_KEYUP, (IntPtr)VK_SPACE, IntPtr.Zero);
        }

        /// <summary>
        /// Ctrl+P posted to the window's queue.
        /// </summary>
        public static void PostHotKeyMessageCtrlP(IntPtr hwnd)
        {
            PostMessage(hwnd, WM_KEYDOWN, (IntPtr)VK_CONTROL, IntPtr.Zero);
            PostMessage(hwnd, WM_KEYDOWN, (IntPtr)VK_P, IntPtr.Zero);
            PostMessage(hwnd, WM_KEYUP, (IntPtr)VK_P, IntPtr.Zero);
            PostMessage(hwnd, WM_KEYUP, (IntPtr)VK_CONTROL, IntPtr.Zero);
        }

        /// <summary>
        /// Ctrl+P as keyboard input to the foreground window, which the caller has just focused.
        /// </summary>
        public static void PostHotKeyMessageCtrlP1(IntPtr hwnd)
        {
            keybd_event(VK_CONTROL, 0, 0, UIntPtr.Zero);
            keybd_event(VK_P, 0, 0, UIntPtr.Zero);
            keybd_event(VK_P, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
            keybd_event(VK_CONTROL, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
        }
    }
}
