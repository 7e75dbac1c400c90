namespace Norlelia.Core.Packages
{
	#region Interface: ISourceControlItem

	/// <summary>
	/// An item of a working copy that source control reports on.
	/// </summary>
	public interface ISourceControlItem
	{
		string Path { get; }

		PackageStorageObjectState State { get; }
	}

	#endregion
}
