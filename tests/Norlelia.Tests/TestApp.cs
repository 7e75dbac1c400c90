namespace Norlelia.Tests
{
	using System;
	using System.Configuration;
	using System.IO;
	using System.Runtime.CompilerServices;
	using Norlelia.Core;
	using Norlelia.WebApp;

	/// <summary>
	/// The tests' start: the program's own (<see cref="Global.Start"/> of WebApp/Global.asax.cs) on the "norlelia"
	/// section group of WebApp/Web.config, with the connection string of NORLELIA_TEST_DB where that is set. The
	/// tests share one application; <see cref="StartAnother"/> starts one more for the tests that mean to.
	/// </summary>
	internal static class TestApp
	{
		private static readonly Lazy<AppConnection> _appConnection = new Lazy<AppConnection>(Start);

		public static AppConnection AppConnection => _appConnection.Value;

		public static UserConnection UserConnection => AppConnection.SystemUserConnection;

		private static string GetConfigPath([CallerFilePath] string sourcePath = null) {
			return Path.Combine(Path.GetDirectoryName(sourcePath), "..", "..", "WebApp", "Web.config");
		}

		private static AppConnection Start() {
			var fileMap = new ExeConfigurationFileMap { ExeConfigFilename = GetConfigPath() };
			System.Configuration.Configuration configuration =
				ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
			string connectionString = Environment.GetEnvironmentVariable("NORLELIA_TEST_DB");
			if (!string.IsNullOrEmpty(connectionString)) {
				configuration.ConnectionStrings.ConnectionStrings["db"].ConnectionString = connectionString;
			}
			var sectionGroup = (AppConfigurationSectionGroup)configuration.SectionGroups["norlelia"];
			sectionGroup.RootConfiguration = configuration;
			return Global.Start(sectionGroup);
		}

		/// <summary>
		/// Starts another application as the program starts, after the shared one.
		/// </summary>
		public static AppConnection StartAnother() {
			GC.KeepAlive(_appConnection.Value);
			return Start();
		}
	}
}
