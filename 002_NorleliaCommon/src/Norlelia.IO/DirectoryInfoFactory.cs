namespace Norlelia.IO
{
	using System.IO;

	#region Class: DirectoryInfoFactory

	/// <summary>
	/// Creates <see cref="IDirectoryInfo"/> objects for paths.
	/// </summary>
	public class DirectoryInfoFactory
	{

		#region Methods: Public

		/// <summary>
		/// Returns the directory <paramref name="path"/>.
		/// </summary>
		public IDirectoryInfo Create(string path) {
			return new DirectoryInfoWrapper(new DirectoryInfo(path));
		}

		#endregion

	}

	#endregion

}
