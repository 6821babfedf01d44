// Small replacement (stand-in) for the third-party Valmebex utility library.
namespace Valmebex.Utilities
{
	/// <summary>
	/// Build-flavour checks.
	/// </summary>
	public static class ADSUtilities
	{
		/// <summary>
		/// True in the ADS build, which labels pressure ranges by their bar rating.
		/// </summary>
		public static bool IsADSVersion()
		{
			// The ADS flavour is chosen when the product is built, and this build is not it.
			return false;
		}
	}
}
