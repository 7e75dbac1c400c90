namespace Norlelia.IO
{
	using System;
	using System.Collections.Generic;
	using System.IO;

	#region Interface: IFile

	/// <summary>
	/// Operations on files, so that callers do not touch the disk directly.
	/// </summary>
	public interface IFile
	{

		/// <summary>
		/// Returns true when the file <paramref name="path"/> exists.
		/// </summary>
		bool Exists(string path);

		/// <summary>
		/// Deletes the file <paramref name="path"/>.
		/// </summary>
		void Delete(string path);

		/// <summary>
		/// Copies the file <paramref name="sourceFileName"/> to <paramref name="destFileName"/>.
		/// </summary>
		void Copy(string sourceFileName, string destFileName);

		/// <summary>
		/// Moves the file <paramref name="sourceFileName"/> to <paramref name="destFileName"/>.
		/// </summary>
		void Move(string sourceFileName, string destFileName);

		/// <summary>
		/// Opens the file <paramref name="path"/> for reading.
		/// </summary>
		Stream OpenRead(string path);

		/// <summary>
		/// Returns the content of the file <paramref name="path"/>.
		/// </summary>
		byte[] ReadAllBytes(string path);

		/// <summary>
		/// Returns the lines of the file <paramref name="path"/>.
		/// </summary>
		string[] ReadAllLines(string path);

		/// <summary>
		/// Writes <paramref name="contents"/> as the lines of the file <paramref name="path"/>.
		/// </summary>
		void WriteAllLines(string path, IEnumerable<string> contents);

		/// <summary>
		/// Sets the time the file <paramref name="path"/> was last written (UTC).
		/// </summary>
		void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc);

	}

	#endregion

}
