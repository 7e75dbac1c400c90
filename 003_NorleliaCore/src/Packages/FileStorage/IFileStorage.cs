namespace Norlelia.Core.Packages.FileStorage
{
	#region Interface: IFileStorage

	/// <summary>
	/// Keeps files by key (the compiled modules of a workspace by their hash).
	/// </summary>
	public interface IFileStorage
	{
		IFileStorageTransaction BeginTransaction();
	}

	#endregion
}
