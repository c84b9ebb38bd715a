using System.Runtime.InteropServices;

namespace IWshRuntimeLibrary
{
    /// <summary>
    /// Windows Script Host's shell (wshom.ocx), reached through IDispatch.
    /// </summary>
    [ComImport, Guid("41904400-BE18-11D3-A28B-00104BD35090"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface WshShell
    {
        [DispId(1002)]
        object CreateShortcut(string PathLink);
    }

    /// <summary>
    /// A .lnk file opened by WshShell.CreateShortcut.
    /// </summary>
    [ComImport, Guid("F935DC23-1CF0-11D0-ADB9-00C04FD58A0B"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IWshShortcut
    {
        [DispId(1000)]
        string Arguments { get; }

        [DispId(1005)]
        string TargetPath { get; }
    }
}
