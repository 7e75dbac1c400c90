namespace Norlelia.Core.Packages
{
	#region Enum: SysPackageSqlScriptInstallType

	/// <summary>
	/// When an SQL script of a package runs.
	/// </summary>
	public enum SysPackageSqlScriptInstallType
	{
		/// <summary>Before the package schemas are saved.</summary>
		BeforePackage = 0,
		/// <summary>After the package schemas are saved.</summary>
		AfterPackage = 1,
		/// <summary>Runs on every installation.</summary>
		All = 2,
		/// <summary>Runs on installation of an application.</summary>
		Application = 3
	}

	#endregion
}
