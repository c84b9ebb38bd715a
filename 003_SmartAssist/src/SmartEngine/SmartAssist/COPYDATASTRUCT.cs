using System;
using System.Runtime.InteropServices;

namespace SmartEngine.SmartAssist
{
    /// <summary>
    /// The Win32 COPYDATASTRUCT sent with WM_COPYDATA; lpData goes as an ANSI string.
    /// </summary>
    public struct COPYDATASTRUCT
    {
        public IntPtr dwData;

        public int cbData;

        [MarshalAs(UnmanagedType.LPStr)] public string lpData;
    }
}
