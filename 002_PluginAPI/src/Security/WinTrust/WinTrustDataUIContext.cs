/*
 * WinVerifyTrust UI context codes: Execute is 0 and Install is 1.
 */
namespace Security.WinTrust
{
	internal enum WinTrustDataUIContext : uint
	{
		Execute,
		Install
	}
}
