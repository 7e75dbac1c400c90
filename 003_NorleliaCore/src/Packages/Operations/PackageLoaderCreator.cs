/*
 * Creates package loaders for a source path: after rejecting null or empty paths, it returns a
 * PackageZipOperations built from the injected storage factory, the storage folder and the source
 * path.
 */
namespace Norlelia.Core.Packages.Operations
{
	using Norlelia.Common;

	/// <summary>
	/// Represents package loader creator.
	/// </summary>
	internal class PackageLoaderCreator : IPackageLoaderCreator 
	{
		#region Fields: Private

		private readonly IPackageStorageFactory _packageStorageFactory;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of <see cref="PackageLoaderCreator"/>.
		/// </summary>
		/// <param name="packageStorageFactory">Package storage factory instance.</param>
		public PackageLoaderCreator(IPackageStorageFactory packageStorageFactory) {
			ValidateUtilities.CheckArgumentNull(packageStorageFactory, "packageStorageFactory");
			_packageStorageFactory = packageStorageFactory;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// The constructor takes the storage folder before the source path, the reverse of this
		/// method's parameter order.
		/// </summary>
		public IPackageLoader CreatePackageLoader(string sourcePath, string storageDirectoryPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(sourcePath, "sourcePath");
			ValidateUtilities.CheckArgumentNullOrEmpty(storageDirectoryPath, "storageDirectoryPath");
			return new PackageZipOperations(_packageStorageFactory, storageDirectoryPath, sourcePath);
		}

		#endregion
	}
}
