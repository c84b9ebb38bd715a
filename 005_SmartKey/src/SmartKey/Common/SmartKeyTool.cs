/*
 * Runs a scene's shortcut chosen by ProgramType, and declares the managed layout for a mouse
 * hook's data.
 */
using System;
using System.Diagnostics;
using System.Runtime.InteropServices;

namespace SmartKey.Common
{
    public static class SmartKeyTool
    {
        private const byte VK_LWIN = 0x5B;
        private const byte VK_S = 0x53;
        private const uint KEYEVENTF_KEYUP = 0x0002;

        [DllImport("user32.dll")]
        private static extern void keybd_event(byte bVk, byte bScan, uint dwFlags, UIntPtr dwExtraInfo);

        /// <summary>
        /// Starts the scene's shortcut: Windows search (Win+S) for quick search, the program with
        /// its shortcut's arguments, or the Store app.
        /// </summary>
        public static void Scene(ProgramScene program)
        {
            try
            {
                // Other ProgramType values do nothing; failures, e.g. a missing file, are logged
                // and go no further.
                switch (program.ProgramType)
                {
                    case 0:
                        // Win goes down, S is tapped, then Win comes up; the releases must follow,
                        // or Win stays held for later input.
                        keybd_event(VK_LWIN, 0, 0, UIntPtr.Zero);
                        keybd_event(VK_S, 0, 0, UIntPtr.Zero);
                        keybd_event(VK_S, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
                        keybd_event(VK_LWIN, 0, KEYEVENTF_KEYUP, UIntPtr.Zero);
                        break;
                    case 1:
                        // Filepath is started with ImagePath as its arguments, or with none when
                        // ImagePath is null; UseShellExecute lets files open through their
                        // associations.
                        Process.Start(new ProcessStartInfo(program.Filepath, program.ImagePath ?? string.Empty) { UseShellExecute = true });
                        break;
                    case 2:
                        // Filepath is taken as the item name in the shell's AppsFolder.
                        Process.Start("explorer.exe", @"shell:AppsFolder\" + program.Filepath);
                        break;
                }
            }
            catch (Exception ex)
            {
                PluginAPI.LogHelper.WriteLog("SmartKeyTool Scene error:" + ex.Message);
            }
        }
    }

    /// <summary>
    /// Win32 MOUSEHOOKSTRUCT.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public class MouseHookStruct
    {
        /// <summary>
        /// The fields are in native order; System.Drawing.Point is two ints, like POINT.
        /// </summary>
        public System.Drawing.Point pt;
        public IntPtr hwnd;
        public int wHitTestCode;
        public IntPtr dwExtraInfo;
    }
}
