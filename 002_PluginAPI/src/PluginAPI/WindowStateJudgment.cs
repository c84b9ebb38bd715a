/*
 * Decides through user32 calls whether the foreground window covers the desktop. CheckFullscreen
 * first excludes the desktop and shell windows. It then compares the foreground window's rectangle
 * with the desktop window's, and the result is true only when the window reaches or passes all
 * four edges. Rect matches the Win32 RECT field order for the out parameter.
 */
using System;
using System.Runtime.InteropServices;

namespace PluginAPI
{
    public struct Rect
    {
        public int Left;        // x position of upper-left corner
        public int Top;         // y position of upper-left corner
        public int Right;       // x position of lower-right corner
        public int Bottom;      // y position of lower-right corner
    }
    public class WindowStateJudgment
    {
        private static WindowStateJudgment _instance = null;
        public static WindowStateJudgment Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new WindowStateJudgment();
                return _instance;
            }
        }

        [DllImport("user32", EntryPoint = "GetForegroundWindow")]
        private extern static IntPtr GetForegroundwindow();

        [DllImport("user32", EntryPoint = "GetDesktopWindow")]
        private extern static IntPtr GetDesktopWindow();

        [DllImport("user32", EntryPoint = "GetShellWindow")]
        private extern static IntPtr GetShellWindow();

        [DllImport("user32", EntryPoint = "GetWindowRect")]
        private extern static int GetWindowRect(IntPtr hwnd, out Rect lpRect);

        public bool CheckFullscreen()
        {
            bool isFullscreen = false;
            IntPtr activeWindowHandle = GetForegroundwindow();
            // The desktop and shell windows span the screen themselves, so they are excluded to
            // keep an empty desktop from counting as fullscreen.
            if (activeWindowHandle != GetDesktopWindow() && activeWindowHandle != GetShellWindow())
            {
                Rect appBounds;
                Rect screenBounds;
                GetWindowRect(GetDesktopWindow(), out screenBounds);
                GetWindowRect(activeWindowHandle, out appBounds);

                // Example: on a 1920x1080 desktop, a window at 0,0,1920,1080 or at -8,-8,1928,1088
                // passes, while one at 0,0,1920,1040 fails on Bottom.
                if ((appBounds.Left <= screenBounds.Left) && (appBounds.Top <= screenBounds.Top) && (appBounds.Right >= screenBounds.Right) && (appBounds.Bottom >= screenBounds.Bottom))
                {
                    isFullscreen = true;
                }
            }
            return isFullscreen;
        }
    }
}
