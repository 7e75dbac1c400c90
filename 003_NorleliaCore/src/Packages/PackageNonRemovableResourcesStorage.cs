namespace Norlelia.Core.Packages
{
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Norlelia.Common.IO;

	#region Class: PackageNonRemovableResourcesStorage

	/// <summary>
	/// Package folder storage whose resource files stay when the folders of the elements are written
	/// again; resources are changed only by their own storage.
	/// </summary>
	internal class PackageNonRemovableResourcesStorage : PackageFileStorage
	{

		#region Constants: Private

		private const string ResourceFileExtension = ".xml";

		#endregion

		#region Fields: Private

		private IHashProvider _hashProvider;

		#endregion

		#region Constructors: Public

		public PackageNonRemovableResourcesStorage(string storageDirectoryPath) : base(storageDirectoryPath) {
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Computes the checksums of the files of the storage.
		/// </summary>
		internal IHashProvider HashProvider {
			get {
				return _hashProvider ?? (_hashProvider = new HashProvider(DirectoryWrapper));
			}
			set {
				_hashProvider = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Resource files (.xml) are kept.
		/// </summary>
		protected override IEnumerable<string> GetDirectoryFilesToDelete(string directoryPath) {
			return base.GetDirectoryFilesToDelete(directoryPath)
				.Where(filePath => Path.GetExtension(filePath) != ResourceFileExtension);
		}

		#endregion

	}

	#endregion
}
