namespace Norlelia.Core.ContentGeneration
{
	using System.IO;
	using Norlelia.Common;

	#region Class: ConfigurationContentPathBuilder

	/// <summary>
	/// Builds the paths of the folders under the configuration's run-time folder.
	/// </summary>
	public static class ConfigurationContentPathBuilder
	{
		#region Constants: Private

		private const string BackupDirectoryName = "backup";

		#endregion

		#region Methods: Public

		/// <summary>
		/// Folder of the configuration backups under <paramref name="configurationRuntimeDirectory"/>.
		/// </summary>
		public static string GetConfigurationBackupDirectory(string configurationRuntimeDirectory) {
			ValidateUtilities.CheckArgumentNullOrEmpty(configurationRuntimeDirectory, nameof(configurationRuntimeDirectory));
			return Path.Combine(configurationRuntimeDirectory, BackupDirectoryName);
		}

		#endregion
	}

	#endregion
}
