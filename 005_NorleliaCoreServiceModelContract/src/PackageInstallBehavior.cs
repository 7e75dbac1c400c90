namespace Norlelia.Core.ServiceModelContract
{
	#region Enum: PackageInstallBehavior

	/// <summary>
	/// What an installation does with a package.
	/// </summary>
	public enum PackageInstallBehavior
	{
		/// <summary>The package is installed as it is.</summary>
		Default = 0
	}

	#endregion
}
