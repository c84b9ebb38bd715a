using System;

namespace SmartAssist.Common
{
    /// <summary>
    /// The Win32 MOD_* values of RegisterHotKey.
    /// </summary>
    [Flags]
    public enum KeyModifiers
    {
        None = 0,
        Alt = 1,
        Control = 2,
        Shift = 4,
        Windows = 8
    }
}
