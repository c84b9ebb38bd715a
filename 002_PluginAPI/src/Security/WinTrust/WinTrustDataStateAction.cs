/*
 * WinVerifyTrust state action codes, numbered from Ignore 0 to AutoCacheFlush 4.
 */
namespace Security.WinTrust
{
	internal enum WinTrustDataStateAction : uint
	{
		Ignore,
		Verify,
		Close,
		AutoCache,
		AutoCacheFlush
	}
}
