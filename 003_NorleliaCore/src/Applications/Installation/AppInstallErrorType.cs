namespace Norlelia.Core.Applications.Installation
{
	#region Class: AppInstallErrorType

	/// <summary>
	/// Codes of the errors that prevent an application's installation.
	/// </summary>
	public static class AppInstallErrorType
	{
		/// <summary>
		/// The platform is older than the application needs.
		/// </summary>
		public const string RequiredPlatformVersion = "RequiredPlatformVersion";

		/// <summary>
		/// The configuration lacks dependencies of the application.
		/// </summary>
		public const string MissedDependencies = "MissedDependencies";
	}

	#endregion
}
