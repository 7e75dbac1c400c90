/*
 * Forwards each IDirectory call to the static System.IO.Directory methods, so code written against
 * IDirectory works on the real file system. CreateOrReplaceDirectory is the one member with logic
 * of its own.
 */
namespace Norlelia.Common.IO
{
	using System.IO;
	using Norlelia.IO;

	#region Class: DirectoryWrapper

	/// <summary>
	/// <see cref="IDirectory"/> over <see cref="Directory"/>.
	/// </summary>
	public class DirectoryWrapper : IDirectory
	{

		#region Methods: Public

		public bool Exists(string path) {
			return Directory.Exists(path);
		}

		public void CreateDirectory(string path) {
			Directory.CreateDirectory(path);
		}

		/// <summary>
		/// With recursive false the directory must be empty, or Directory.Delete throws
		/// IOException.
		/// </summary>
		public void Delete(string path, bool recursive) {
			Directory.Delete(path, recursive);
		}

		/// <summary>
		/// Leaves an empty directory at path: an existing one is deleted with all its contents
		/// first, then created again.
		/// </summary>
		public void CreateOrReplaceDirectory(string path) {
			if (Directory.Exists(path)) {
				Directory.Delete(path, true);
			}
			Directory.CreateDirectory(path);
		}

		public string[] GetFiles(string path) {
			return Directory.GetFiles(path);
		}

		public string[] GetFiles(string path, string searchPattern) {
			return Directory.GetFiles(path, searchPattern);
		}

		public string[] GetFiles(string path, string searchPattern, SearchOption searchOption) {
			return Directory.GetFiles(path, searchPattern, searchOption);
		}

		public string[] GetDirectories(string path) {
			return Directory.GetDirectories(path);
		}

		#endregion

	}

	#endregion

}
