namespace Norlelia.File.Abstractions
{
	#region Interface: IFile

	/// <summary>
	/// A file of the platform that the services write exported data to.
	/// </summary>
	public interface IFile
	{
	}

	#endregion
}
