namespace Norlelia.IO
{
	using System.IO;

	#region Interface: IDirectoryInfo

	/// <summary>
	/// A directory on the disk.
	/// </summary>
	public interface IDirectoryInfo
	{

		/// <summary>
		/// True when the directory exists.
		/// </summary>
		bool Exists { get; }

		/// <summary>
		/// Attributes of the directory.
		/// </summary>
		FileAttributes Attributes { get; set; }

		/// <summary>
		/// Returns the subdirectories.
		/// </summary>
		IDirectoryInfo[] GetDirectories();

		/// <summary>
		/// Returns the files of the directory.
		/// </summary>
		IFileInfo[] GetFiles();

	}

	#endregion

}
