namespace Norlelia.Core.Packages.Editability
{
	#region Enum: PackageHotfixState

	/// <summary>
	/// Whether a package is being changed by a hotfix.
	/// </summary>
	public enum PackageHotfixState
	{
		/// <summary>No hotfix is open for the package.</summary>
		None = 0
	}

	#endregion
}
