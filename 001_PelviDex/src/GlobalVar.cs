using PelviDex.Models;
using System;
using System.Runtime.InteropServices;

namespace PelviDex
{
    public static class GlobalVar
    {
        /// <summary>
        /// HKLM (64-bit view) key and DWORD value where the presence service writes its status:
        /// 0 unsupported, 1 locking, 3 present, 4 left.
        /// </summary>
        public const string RegPath_HPDStatus = @"SOFTWARE\Evritra\SmartEngine\ModuleSettings\HPD";
        public const string RegKey_HPDStatus = "HPDStatus";

        /// <summary>
        /// Value name of the pause record (VideoOptionStatus as JSON).
        /// </summary>
        public const string RegKey_LastVideoPauseTime = "LastVideoPauseTime";

        /// <summary>
        /// Windows Media Player, whose play/pause key is Ctrl+P.
        /// </summary>
        public const string VideoClient_WMPlayer = "wmplayer";

        /// <summary>
        /// Read and written from the listener thread and the 30 s timers.
        /// </summary>
        public static volatile HPDServiceStatusType HPDServiceStatus = HPDServiceStatusType.NotSupport;

        public enum ShowCommands
        {
            SW_HIDE = 0
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr ShellExecute(IntPtr hwnd, string lpOperation, string lpFile, string lpParameters, string lpDirectory, ShowCommands nShowCmd);
    }
}
