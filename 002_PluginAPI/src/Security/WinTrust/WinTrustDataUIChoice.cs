/*
 * WinVerifyTrust UI choice codes, numbered from All 1 to NoGood 4.
 */
namespace Security.WinTrust
{
	internal enum WinTrustDataUIChoice : uint
	{
		All = 1u,
		None,
		NoBad,
		NoGood
	}
}
