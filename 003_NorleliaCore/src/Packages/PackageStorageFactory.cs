/*
 * Creates package storages tied to one application connection: the workspace storage uses the
 * connection's workspace id, and a directory-and-repository storage is chosen by the connection's
 * schema checksum setting.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Common;

	internal class PackageStorageFactory: IPackageStorageFactory
	{

		#region Constructors: Public

		public PackageStorageFactory(AppConnection appConnection) {
			ValidateUtilities.CheckArgumentNull(appConnection, "appConnection");
			_appConnection = appConnection;
		}

		#endregion

		#region Fields: Private

		private readonly AppConnection _appConnection;

		#endregion

		#region Properties: Private

		private bool IsSchemaChecksumEnabled {
			get {
				return _appConnection.UseSchemaChecksum;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Database storage of the packages of the application's workspace.
		/// </summary>
		public PackageStorage CreateWorkspaceStorage() {
			return new PackageDBStorage(_appConnection, _appConnection.Workspace.Id);
		}

		public PackageStorage GetPackageStorage(string storageDirectoryPath, string repositoryUri) {
			// With checksums on, a zip-file storage is returned, otherwise a repository storage;
			// both parse repositoryUri with the Uri constructor, so a null or malformed string
			// throws here.
			if (IsSchemaChecksumEnabled) {
				return new PackageZipFileStorage(storageDirectoryPath, new Uri(repositoryUri));
			} else {
				return new PackageRepositoryStorage(storageDirectoryPath, new Uri(repositoryUri));
			}
		}

		#endregion

	}

}
