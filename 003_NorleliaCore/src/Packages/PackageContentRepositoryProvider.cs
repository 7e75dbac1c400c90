/*
 * Resolves the unpacked folder of a package, and when that folder is missing it downloads the
 * package archive from the repository base URI into the storage folder and extracts it there. An
 * existing folder skips both steps, and an archive already on disk skips the download. Download
 * failures surface as FileNotFoundException.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.IO;
	using System.Net;
	using Norlelia.Common;

	#region Class: PackageContentRepositoryProvider

	/// <summary>
	/// Reads the content of packages kept as archives (&lt;package&gt;.gz) in a repository: an archive is
	/// fetched into the storage folder and unpacked there the first time its package is read.
	/// </summary>
	public class PackageContentRepositoryProvider : PackageContentFileProvider
	{

		#region Constants: Private

		private const string ResourceManagerName = "Norlelia.Core";

		#endregion

		#region Fields: Private

		private readonly Uri _repositoryUri;

		#endregion

		#region Constructors: Public

		public PackageContentRepositoryProvider(string storageDirectoryPath, Uri repositoryUri)
				: base(storageDirectoryPath) {
			ValidateUtilities.CheckArgumentNull(repositoryUri, "repositoryUri");
			string repositoryUriString = repositoryUri.ToString();
			// A base without a trailing slash would lose its last segment when the archive name is
			// resolved against it. A base ending in segment pkgs would yield the parent path plus
			// Name.gz instead of pkgs/Name.gz.
			_repositoryUri = repositoryUriString.EndsWith("/") ? repositoryUri : new Uri(repositoryUriString + "/");
		}

		#endregion

		#region Methods: Protected

		protected override string GetPackagePath(Package package) {
			string packagePath = base.GetPackagePath(package);
			if (Directory.Exists(packagePath)) {
				return packagePath;
			}
			string fileName = package.Name + ".gz";
			string archivePath = Path.Combine(StorageDirectoryPath, fileName);
			if (!File.Exists(archivePath)) {
				var packageUri = new Uri(_repositoryUri, fileName);
				try {
					Directory.CreateDirectory(StorageDirectoryPath);
					using (var webClient = new WebClient()) {
						webClient.DownloadFile(packageUri, archivePath);
					}
				} catch (Exception exception) {
					// Any failure, including creating the folder, is rethrown with the package URI
					// and storage folder in the message and the original as inner exception.
					throw new FileNotFoundException(string.Format(new LocalizableString(ResourceManagerName,
						"PackageContentRepositoryProvider.Exception.DownloadPackageFile"), packageUri, StorageDirectoryPath),
						exception);
				}
			}
			CompressionUtilities.UnzipDirectory(archivePath, false);
			return packagePath;
		}

		#endregion

	}

	#endregion
}
