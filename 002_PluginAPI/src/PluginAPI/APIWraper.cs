using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Win32 calls and the calls into the maker's native Wrapplugin.dll (the library SECheckDll checks
/// beside SEAgent.dll). Global namespace, as PCMMessageModule: callers use it without a using.
/// </summary>
public static class APIWraper
{
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;
    }

    [DllImport("kernel32", CharSet = CharSet.Unicode)]
    public static extern int GetPrivateProfileInt(string lpAppName, string lpKeyName, int nDefault, string lpFileName);

    [DllImport("kernel32")]
    public static extern int SetProcessWorkingSetSize(int hProcess, int dwMinimumWorkingSetSize, int dwMaximumWorkingSetSize);

    [DllImport("user32")]
    public static extern int GetWindowRect(IntPtr hwnd, out RECT lpRect);

    [DllImport("user32")]
    public static extern IntPtr GetDesktopWindow();

    [DllImport("Wrapplugin.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetMachineType(StringBuilder machineType, int length);

    [DllImport("Wrapplugin.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern int GetAppChannel(StringBuilder channel, int length);

    [DllImport("Wrapplugin.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void Initialize(string appName);

    [DllImport("Wrapplugin.dll", CharSet = CharSet.Ansi, CallingConvention = CallingConvention.Cdecl)]
    public static extern void SetParentDllDir();

    /// <summary>
    /// 1 when the file carries the maker's signature.
    /// </summary>
    [DllImport("Wrapplugin.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
    public static extern int IsEvritraSignature(string filePath);
}
