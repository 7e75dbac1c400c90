namespace Norlelia.Core.Packages
{
	#region Enum: SourceControlSaveType

	/// <summary>
	/// How a package is saved into source control.
	/// </summary>
	public enum SourceControlSaveType
	{
		/// <summary>The kind is worked out from the working copy.</summary>
		Alien = 0,
		/// <summary>The working copy is updated before the commit.</summary>
		Update = 1,
		/// <summary>The package is imported into the repository.</summary>
		Import = 2,
		/// <summary>The working copy is committed as it is.</summary>
		Commit = 3
	}

	#endregion
}
