namespace Norlelia.IO
{
	#region Interface: IDirectory

	/// <summary>
	/// Operations on directories, so that callers do not touch the disk directly.
	/// </summary>
	public interface IDirectory
	{

		/// <summary>
		/// Returns true when the directory <paramref name="path"/> exists.
		/// </summary>
		bool Exists(string path);

		/// <summary>
		/// Creates the directory <paramref name="path"/> with its missing parents.
		/// </summary>
		void CreateDirectory(string path);

		/// <summary>
		/// Deletes the directory <paramref name="path"/>, with its content when <paramref name="recursive"/>.
		/// </summary>
		void Delete(string path, bool recursive);

		/// <summary>
		/// Deletes the directory <paramref name="path"/> with its content when it exists, then creates it empty.
		/// </summary>
		void CreateOrReplaceDirectory(string path);

		/// <summary>
		/// Returns the paths of the files of the directory <paramref name="path"/>.
		/// </summary>
		string[] GetFiles(string path);

		/// <summary>
		/// Returns the paths of the files of the directory <paramref name="path"/> that match
		/// <paramref name="searchPattern"/>.
		/// </summary>
		string[] GetFiles(string path, string searchPattern);

		/// <summary>
		/// Returns the paths of the files of the directory <paramref name="path"/> that match
		/// <paramref name="searchPattern"/>, of its subdirectories too when <paramref name="searchOption"/>
		/// says so.
		/// </summary>
		string[] GetFiles(string path, string searchPattern, System.IO.SearchOption searchOption);

		/// <summary>
		/// Returns the paths of the subdirectories of the directory <paramref name="path"/>.
		/// </summary>
		string[] GetDirectories(string path);

	}

	#endregion

}
