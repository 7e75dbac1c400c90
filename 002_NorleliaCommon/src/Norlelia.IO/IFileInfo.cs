namespace Norlelia.IO
{
	using System.IO;

	#region Interface: IFileInfo

	/// <summary>
	/// A file on the disk.
	/// </summary>
	public interface IFileInfo
	{

		/// <summary>
		/// Attributes of the file.
		/// </summary>
		FileAttributes Attributes { get; set; }

	}

	#endregion

}
