/*
 * WinVerifyTrust union choice codes, numbered from File 1 to Certificate 5.
 */
namespace Security.WinTrust
{
	internal enum WinTrustDataChoice : uint
	{
		File = 1u,
		Catalog,
		Blob,
		Signer,
		Certificate
	}
}
