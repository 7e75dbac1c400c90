namespace Norlelia.Core.Packages
{
	using System;

	#region Class: PackageInstallOptions

	/// <summary>
	/// Options of installing packages into the workspace.
	/// </summary>
	[Serializable]
	public class PackageInstallOptions
	{

		#region Fields: Private

		private ComposeOptions _composeOptions;

		#endregion

		#region Constructors: Public

		public PackageInstallOptions() {
		}

		/// <summary>
		/// Options for installing into the workspace of the application given.
		/// </summary>
		public PackageInstallOptions(AppConnection appConnection) : this() {
			Norlelia.Common.ValidateUtilities.CheckArgumentNull(appConnection, "appConnection");
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets new options with the default values (a new instance each time, so callers may change it).
		/// </summary>
		public static PackageInstallOptions Default {
			get {
				return new PackageInstallOptions();
			}
		}

		/// <summary>
		/// Whether the data of the packages are installed.
		/// </summary>
		public bool InstallPackageData { get; set; } = true;

		/// <summary>
		/// Whether the SQL scripts of the packages are run.
		/// </summary>
		public bool InstallSqlScripts { get; set; } = true;

		/// <summary>
		/// Whether the database structure of the changed entity schemas is updated.
		/// </summary>
		public bool UpdateDBStructure { get; set; } = true;

		/// <summary>
		/// Whether the bundles of the client schemas with their dependencies are generated again.
		/// </summary>
		public bool IncludeDependencySources { get; set; } = true;

		/// <summary>
		/// Whether the configuration assembly is built after the save.
		/// </summary>
		public bool RegenerateSchemaSources { get; set; } = true;

		public bool BackupDataChanges { get; set; }

		public bool RestoreData { get; set; }

		public bool IgnoreSqlScriptBackwardCompatibilityCheck { get; set; }

		public bool AutoActivateInactivePluginPackages { get; set; }

		public bool ProcessInstallBehavior { get; set; }

		public bool IsAppInstalling { get; set; }

		public bool DisableDeepDependencyAnalysisAndRepair { get; set; }

		#endregion

		#region Properties: Internal

		internal ComposeOptions ComposeOptions {
			get {
				return _composeOptions ?? (_composeOptions = new ComposeOptions());
			}
			set {
				_composeOptions = value;
			}
		}

		#endregion

	}

	#endregion
}
