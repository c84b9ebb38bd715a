/*
 * Checks one file's embedded Authenticode signature. It fills managed copies of the two WinTrust
 * structures, copies the file block into unmanaged memory and passes the data block to
 * WinVerifyTrust. The result is true only when the call returns 0; every other status becomes
 * false.
 */
using System;
using System.Runtime.InteropServices;

namespace Security.WinTrust
{
	/// <summary>
	/// WinVerifyTrust with the generic Authenticode policy on one file, no UI, revocation of the
	/// whole chain.
	/// </summary>
	public static class WinTrust
	{
		private static readonly Guid WINTRUST_ACTION_GENERIC_VERIFY_V2 = new Guid("00AAC56B-CD44-11d0-8CC2-00C04FC295EE");

		[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
		private class WinTrustFileInfo
		{
			public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustFileInfo));
			public IntPtr FilePath;
			/// <summary>
			/// A zero handle makes the API open the file itself from FilePath.
			/// </summary>
			public IntPtr hFile = IntPtr.Zero;
			public IntPtr pgKnownSubject = IntPtr.Zero;
		}

		/// <summary>
		/// Field order and types must match the native structure because the fields are laid out in
		/// sequence, and StructSize tells the API which layout it gets.
		/// </summary>
		[StructLayout(LayoutKind.Sequential)]
		private class WinTrustData
		{
			public uint StructSize = (uint)Marshal.SizeOf(typeof(WinTrustData));
			public IntPtr PolicyCallbackData = IntPtr.Zero;
			public IntPtr SIPClientData = IntPtr.Zero;
			public WinTrustDataUIChoice UIChoice = WinTrustDataUIChoice.None;
			public WinTrustDataRevocationChecks RevocationChecks = WinTrustDataRevocationChecks.WholeChain;
			public WinTrustDataChoice UnionChoice = WinTrustDataChoice.File;
			public IntPtr FileInfoPtr;
			/// <summary>
			/// Ignore keeps no verification state, so no second call is needed to release it.
			/// </summary>
			public WinTrustDataStateAction StateAction = WinTrustDataStateAction.Ignore;
			public IntPtr StateData = IntPtr.Zero;
			public IntPtr URLReference = IntPtr.Zero;
			public uint ProvFlags = 0x00000100; // WTD_SAFER_FLAG
			public WinTrustDataUIContext UIContext = WinTrustDataUIContext.Execute;
		}

		[DllImport("wintrust.dll", ExactSpelling = true, SetLastError = false, CharSet = CharSet.Unicode)]
		private static extern uint WinVerifyTrust(IntPtr hwnd, [MarshalAs(UnmanagedType.LPStruct)] Guid pgActionID, WinTrustData pWVTData);

		/// <summary>
		/// True when the file's embedded signature verifies (WinVerifyTrust returns 0).
		/// </summary>
		public static bool VerifyEmbeddedSignature(string fileName)
		{
			WinTrustFileInfo fileInfo = new WinTrustFileInfo();
			WinTrustData data = new WinTrustData();
			fileInfo.FilePath = Marshal.StringToCoTaskMemUni(fileName);
			// The data block holds only a pointer to the file block, so the file block is copied
			// into unmanaged memory. Both it and the path string must stay allocated until
			// WinVerifyTrust returns, and the finally block frees them in every case.
			data.FileInfoPtr = Marshal.AllocCoTaskMem(Marshal.SizeOf(typeof(WinTrustFileInfo)));
			try
			{
				Marshal.StructureToPtr(fileInfo, data.FileInfoPtr, false);
				// -1 as the window handle means there is no interactive user.
				return WinVerifyTrust(new IntPtr(-1), WINTRUST_ACTION_GENERIC_VERIFY_V2, data) == 0;
			}
			finally
			{
				Marshal.FreeCoTaskMem(data.FileInfoPtr);
				Marshal.FreeCoTaskMem(fileInfo.FilePath);
			}
		}
	}
}
