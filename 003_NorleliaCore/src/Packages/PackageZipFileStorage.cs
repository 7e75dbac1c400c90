/*
 * File storage that exchanges packages as gzip archives. Saving zips each saved package's
 * directory. Loading first downloads each .gz file except Manifest.gz from the repository location
 * into the storage directory, unpacks it, and then runs the base load. Properties named after the
 * content directories are accepted while reading.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using Norlelia.Common;
	using System.IO;
	using System.Net;

	public class PackageZipFileStorage : PackageFileStorage
	{
		private const string ManifestPackageName = "Manifest.gz";
		private const string GzipFileExtension = "*.gz";

		public PackageZipFileStorage(string storageDirectoryPath, Uri repositoryUri)
			: base(storageDirectoryPath) {
			string repositoryUriString = repositoryUri.ToString();
			// The trailing slash makes new Uri(_repositoryUri, fileName) append the file name
			// instead of replacing the last path segment.
			_repositoryUri = new Uri(repositoryUriString + "/");
		}

		public override bool Save(IPackageContentProvider packageContentProvider) {
			bool result = base.Save(packageContentProvider);
			if (result) {
				// Zipping runs only after the base save succeeded, and only for packages whose
				// directory exists.
				foreach (Package package in Packages) {
					string packageDirectoryPath = GetPackageDirectoryPath(package.Name);
					if (Directory.Exists(packageDirectoryPath)) {
						CompressionUtilities.ZipDirectory(packageDirectoryPath, true);
					}
				}
			}
			return result;
		}

		private readonly Uri _repositoryUri;

		private IWebClient _webClient;

		internal IWebClient WebClient {
			get {
				// The client is created lazily, so after UnZipPackages disposes and clears it,
				// each download gets a fresh client.
				return _webClient ?? (_webClient = new PackageWebClient());
			}
			set {
				_webClient = value;
			}
		}


		private void UnZipPackages() {
			// The repository is listed through its local path, although files are fetched through
			// the web client.
			var repositoryDirectory = new DirectoryInfo(_repositoryUri.LocalPath);
			if (!Directory.Exists(StorageDirectoryPath)) {
				Directory.CreateDirectory(StorageDirectoryPath);
			}
			if (repositoryDirectory.Exists) {
				foreach (FileInfo fileInfo in repositoryDirectory.GetFiles(GzipFileExtension)) {
					string fileName = fileInfo.Name;
					if (fileName.Equals(ManifestPackageName, StringComparison.InvariantCultureIgnoreCase)) {
						continue;
					}
					string destPath = Path.Combine(StorageDirectoryPath, fileName);
					var ftpPackageUri = new Uri(_repositoryUri, fileName);
					try {
						WebClient.DownloadFile(ftpPackageUri, destPath);
					} catch (Exception e) {
						// Any download failure is rethrown as FileNotFoundException with a
						// localized message naming the source URI and storage directory, keeping
						// the original as the inner exception.
						throw new FileNotFoundException(
							string.Format(
								new LocalizableString(ResourceManagerName,
									"PackageContentRepositoryProvider.Exception.DownloadPackageFile"), ftpPackageUri,
								StorageDirectoryPath), e);
					} finally {
						WebClient.Dispose();
						WebClient = null;
					}
					CompressionUtilities.UnzipDirectory(destPath, false);
				}
			}
		}

		protected override void LoadInternal() {
			UnZipPackages();
			base.LoadInternal();
		}

		protected override bool ReadProperties(DataReader reader, Package package) {
			if (base.ReadProperties(reader, package)) {
				return true;
			}
			string propertyName = reader.CurrentName;
			// Content directory names count as handled properties, so reading accepts them without
			// further processing.
			if (propertyName == AssembliesDirectoryName || propertyName == SqlScriptsDirectoryName || propertyName == SchemasDirectoryName
				   || propertyName == DataDirectoryName) {
				return true;
			}
			return false;
		}

		internal protected override SysPackageInstallType GetPackageInstallType() {
			return SysPackageInstallType.Gz;
		}
	}
}
