namespace Norlelia.Core.Packages
{
	using System;
	using System.Configuration;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Compilation;
	using Norlelia.Core.Packages.FileStorage;

	/// <summary>
	/// Represents container with utility class that have methods for a code libraries.
	/// </summary>
	public static class WorkspaceBuilderUtility
	{

		/// <summary>
		/// Returns instance of implementation of abstract class <see cref="WorkspaceBuilder"/>.
		/// Returns instance <see cref="FileSystemWorkspaceBuilder"/>, if file system design mode enabled or
		/// instance <see cref="DBWorkspaceBuilder"/> on otherwise.
		/// </summary>
		/// <param name="appConnection">Instance of class <see cref="AppConnection"/>.</param>
		/// <returns>Instance of implementation of abstract class <see cref="WorkspaceBuilder"/>.</returns>
		private static WorkspaceBuilder CreateWorkspaceBuilder(AppConnection appConnection, IFileStorage fileStorage) {
			WorkspaceBuilder builder;
			// File design mode always turns debug information on and ignores the warning level and
			// source-extraction settings below.
			if (appConnection.GetIsFileDesignModeEnabled()) {
				builder = new FileSystemWorkspaceBuilder(appConnection, fileStorage) {
					IncludeDebugInformation = true
				};
			} else {
				builder = new DBWorkspaceBuilder(appConnection, fileStorage);
				SetupIncludeDebugInformation(builder);
				builder.WarningLevel =
					appConnection.SystemUserConnection.GetSettingsValue("CodeCompilerWarningLevel",2);
				// A missing or empty "ExtractAllCompilerSources" key means false; any other value
				// must parse as a boolean or Convert.ToBoolean throws FormatException.
				string extractAllSourcesStr = ConfigurationManager.AppSettings["ExtractAllCompilerSources"];
				builder.ExtractAllSources = !string.IsNullOrEmpty(extractAllSourcesStr) &&
					Convert.ToBoolean(extractAllSourcesStr);
			}
			return builder;
		}

		private static void SetupIncludeDebugInformation(WorkspaceBuilder builder) {
			// A missing, empty or "auto" value (any case) turns debug information on, so it is off
			// only when the key explicitly says false.
			string includeDebugInformation = ConfigurationManager.AppSettings["IncludeDebugInformation"];
			bool isAuto = string.IsNullOrEmpty(includeDebugInformation) ||
				includeDebugInformation.Equals("auto", StringComparison.InvariantCultureIgnoreCase);
			// A value other than "auto", "true" or "false" throws FormatException here.
			builder.IncludeDebugInformation = isAuto || Convert.ToBoolean(includeDebugInformation);
		}
		
		
		/// <summary>
		/// Returns instance of implementation of abstract class <see cref="WorkspaceBuilder"/>.
		/// Returns instance <see cref="FileSystemWorkspaceBuilder"/>, if file system design mode enabled or
		/// instance <see cref="DBWorkspaceBuilder"/> on otherwise.
		/// </summary>
		/// <param name="appConnection">Instance of class <see cref="AppConnection"/>.</param>
		/// <returns>Instance of implementation of abstract class <see cref="WorkspaceBuilder"/>.</returns>
		public static WorkspaceBuilder CreateWorkspaceBuilder(AppConnection appConnection) {
			// Checked before the storage is built, because the storage reads SystemUserConnection
			// from this argument.
			if (appConnection == null) {
				throw new ArgumentNullOrEmptyException("appConnection");
			}
			// The same system user connection backs the storage for both file and database
			// builders.
			var fileStorage = new WorkspaceModuleStorage(appConnection.SystemUserConnection);
			return CreateWorkspaceBuilder(appConnection, fileStorage);
		}
	}

}
