/*
 * WinVerifyTrust revocation check codes: None is 0 and WholeChain is 1.
 */
namespace Security.WinTrust
{
	internal enum WinTrustDataRevocationChecks : uint
	{
		None,
		WholeChain
	}
}
