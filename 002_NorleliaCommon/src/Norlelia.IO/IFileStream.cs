namespace Norlelia.IO
{
	using System.IO;

	#region Interface: IFileStream

	/// <summary>
	/// Opens file streams, so that callers do not touch the disk directly.
	/// </summary>
	public interface IFileStream
	{

		/// <summary>
		/// Opens the file <paramref name="path"/> in <paramref name="mode"/> with <paramref name="access"/>.
		/// </summary>
		Stream Open(string path, FileMode mode, FileAccess access);

	}

	#endregion

}
