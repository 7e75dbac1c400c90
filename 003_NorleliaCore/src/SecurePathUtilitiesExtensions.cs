namespace Norlelia.Core
{

	#region Class: SecurePathUtilitiesExtensions

	/// <summary>
	/// Methods of <see cref="ISecurePathUtilities"/> under the names its callers use.
	/// </summary>
	internal static class SecurePathUtilitiesExtensions
	{

		#region Methods: Public

		/// <summary>
		/// Removes from the message the local path that the utilities know: the temp directory's
		/// (<see cref="ISecurePathUtilities.RemoveLocalTempPath"/>).
		/// </summary>
		/// <param name="securePathUtilities">Secure path utilities.</param>
		/// <param name="message">Message.</param>
		/// <returns>Modified message.</returns>
		public static string RemoveLocalPath(this ISecurePathUtilities securePathUtilities, string message) {
			return securePathUtilities.RemoveLocalTempPath(message);
		}

		#endregion

	}

	#endregion

}
