namespace Norlelia.Core.ContentGeneration
{
	using System;
	using System.IO;

	#region Class: ConfigurationRuntimeDirectoryProvider

	/// <summary>
	/// The configuration's run-time folder is the folder "conf" under the application's base folder.
	/// </summary>
	public class ConfigurationRuntimeDirectoryProvider : IConfigurationRuntimeDirectoryProvider
	{
		#region Constants: Private

		private const string ConfigurationRuntimeDirectoryName = "conf";

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public string GetConfigurationRuntimeDirectory() {
			return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationRuntimeDirectoryName);
		}

		#endregion
	}

	#endregion
}
