namespace Norlelia.Common
{

	#region Enum: SysPackageSchemaDataInstallType

	/// <summary>
	/// How the rows of a package schema data are installed.
	/// </summary>
	public enum SysPackageSchemaDataInstallType
	{
		/// <summary>Missing rows are added and existing rows are updated on every installation
		/// (the default of the "InstallType" column).</summary>
		Always = 0,
		/// <summary>Missing rows are added; existing rows are left as they are.</summary>
		FirstInstall = 1
	}

	#endregion

}
