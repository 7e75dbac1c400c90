namespace Norlelia.Core.Packages
{
	#region Enum: PackageStorageObjectState

	/// <summary>
	/// States of a package storage object against another storage.
	/// </summary>
	/// <remarks>
	/// None, Unchanged and NotChanged name the unchanged state; Created is Added; Modified and Changed
	/// are Updated; MergeConflict is Conflicted. Installed marks a changed package that the system
	/// package manager puts into the workspace.
	/// </remarks>
	public enum PackageStorageObjectState
	{
		None = 0,
		Unchanged = None,
		NotChanged = None,
		Added = 1,
		Created = Added,
		Updated = 2,
		Modified = Updated,
		Changed = Updated,
		Deleted = 3,
		Conflicted = 4,
		MergeConflict = Conflicted,
		Forced = 5,
		Installed = 6
	}

	#endregion
}
