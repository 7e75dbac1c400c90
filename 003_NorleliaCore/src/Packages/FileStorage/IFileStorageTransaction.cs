namespace Norlelia.Core.Packages.FileStorage
{
	using System;
	using System.Collections.Generic;

	#region Interface: IFileStorageTransaction

	/// <summary>
	/// Work with a file storage; the changes are kept when it is disposed.
	/// </summary>
	public interface IFileStorageTransaction : IDisposable
	{
		/// <summary>
		/// Stores the file under the key.
		/// </summary>
		void Add(string key, string filePath);

		/// <summary>
		/// Writes the file stored under the key to the path given.
		/// </summary>
		void Get(string key, string filePath);

		/// <summary>
		/// All files of the storage by key.
		/// </summary>
		IEnumerable<KeyValuePair<string, byte[]>> Get();

		/// <summary>
		/// Removes the files stored under keys other than those given.
		/// </summary>
		void Keep(IEnumerable<string> keys);
	}

	#endregion
}
