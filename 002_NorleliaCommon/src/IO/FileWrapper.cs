/*
 * Forwards every IFile call unchanged to the matching static System.IO.File method, so code
 * written against IFile works on the real file system.
 */
namespace Norlelia.Common.IO
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using Norlelia.IO;

	#region Class: FileWrapper

	/// <summary>
	/// <see cref="IFile"/> over <see cref="File"/>.
	/// </summary>
	public class FileWrapper : IFile
	{

		#region Methods: Public

		public bool Exists(string path) {
			return File.Exists(path);
		}

		public void Delete(string path) {
			File.Delete(path);
		}

		/// <summary>
		/// File.Copy is called without overwrite, so it throws IOException when destFileName
		/// already exists.
		/// </summary>
		public void Copy(string sourceFileName, string destFileName) {
			File.Copy(sourceFileName, destFileName);
		}

		public void Move(string sourceFileName, string destFileName) {
			File.Move(sourceFileName, destFileName);
		}

		public Stream OpenRead(string path) {
			return File.OpenRead(path);
		}

		public byte[] ReadAllBytes(string path) {
			return File.ReadAllBytes(path);
		}

		public string[] ReadAllLines(string path) {
			return File.ReadAllLines(path);
		}

		/// <summary>
		/// Creates path or overwrites it, writing each string of contents as one line.
		/// </summary>
		public void WriteAllLines(string path, IEnumerable<string> contents) {
			File.WriteAllLines(path, contents);
		}

		public void SetLastWriteTimeUtc(string path, DateTime lastWriteTimeUtc) {
			File.SetLastWriteTimeUtc(path, lastWriteTimeUtc);
		}

		#endregion

	}

	#endregion

}
