/*
 * Keeps a local copy of a package repository whose manifest is a gzip-compressed JSON list of
 * packages, fetched from a repository URI on load and rewritten on save. Loading clears and
 * recreates the storage directory and downloads the manifest. It then reads each package with its
 * schemas, reference assemblies, SQL scripts and data into the collection, and only then resolves
 * dependencies. Saving runs the base save first; if that succeeds, it zips each package directory
 * that exists and then writes only modified packages and modified child items to the manifest. The
 * Write and ReadProperties overrides add the four named child collections to the package
 * serialization.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.IO;
	using System.IO.Compression;
	using System.Net;
	using Norlelia.Common;

	public class PackageRepositoryStorage : PackageFileStorage
	{
		#region Constants: Private

		private const string PackagesListName = "Packages";
		private const string PackageReferenceAssembliesListName = "Assemblies";
		private const string PackageSqlScriptsListName = "SqlScripts";
		private const string PackageSchemasListName = "Schemas";
		private const string PackageDataListName = "Data";
		internal const string ManifestFileName = "Manifest";

		#endregion

		#region Fields: Private

		private Uri _repositoryUri;

		#endregion

		#region Constructors: Public

		public PackageRepositoryStorage(string storageDirectoryPath, Uri repositoryUri)
			: base(storageDirectoryPath) {
			var repositoryUriString = repositoryUri.ToString();
			_repositoryUri = repositoryUriString.EndsWith("/") ? repositoryUri : new Uri(repositoryUriString + "/");
		}

		#endregion

		#region Methods: Private

		private void SaveManifest() {
			string manifestFilePath = GetManifestFilePath();
			if (File.Exists(manifestFilePath)) {
				File.Delete(manifestFilePath);
			}
			using (var fileStream = new FileStream(manifestFilePath, FileMode.Create)) {
				// The nested usings dispose the writer before the gzip stream, so the JSON is
				// flushed into the compressor before the final compressed block is written to the
				// file.
				using (var gzipStream = new GZipStream(fileStream, CompressionMode.Compress)) {
					using (var writer = new JsonDataWriter(DataWriterSettings, gzipStream)) {
						writer.WriteStartCollection(PackagesListName);
						// Packages whose IsModified is false are left out, so the manifest lists
						// only modified packages.
						foreach (Package package in Packages) {
							if (package.IsModified) {
								writer.WriteStartObject();
								Write(writer, package);
								writer.WriteFinishObject();
							}
						}
						writer.WriteFinishCollection();
					}
				}
			}
		}

		private void WritePackageSchemas(DataWriter writer, Package package) {
			writer.WriteStartCollection(PackageSchemasListName);
			foreach (SchemaDescriptor schema in package.Schemas) {
				if (schema.IsModified) {
					writer.WriteStartObject();
					Write(writer, schema);
					writer.WriteFinishObject();
				}
			}
			writer.WriteFinishCollection();
		}

		private void WritePackageAssemblies(DataWriter writer, Package package) {
			writer.WriteStartCollection(PackageReferenceAssembliesListName);
			foreach (AssemblyDescriptor assemblyDescriptor in package.ReferenceAssemblies) {
				if (assemblyDescriptor.IsModified) {
					writer.WriteStartObject();
					Write(writer, assemblyDescriptor);
					writer.WriteFinishObject();
				}
			}
			writer.WriteFinishCollection();
		}

		private void WritePackageSqlScripts(DataWriter writer, Package package) {
			writer.WriteStartCollection(PackageSqlScriptsListName);
			foreach (SqlScriptDescriptor descriptor in package.SqlScripts) {
				if (descriptor.IsModified) {
					writer.WriteStartObject();
					Write(writer, descriptor);
					writer.WriteFinishObject();
				}
			}
			writer.WriteFinishCollection();
		}

		private void WritePackageData(DataWriter writer, Package package) {
			writer.WriteStartCollection(PackageDataListName);
			foreach (var descriptor in package.PackageData) {
				if (descriptor.IsModified) {
					writer.WriteStartObject();
					Write(writer, descriptor);
					writer.WriteFinishObject();
				}
			}
			writer.WriteFinishCollection();
		}

		private void LoadManifest() {
			// DownloadManifest deletes the whole storage directory before fetching, so any earlier
			// local content is gone before reading starts.
			DownloadManifest();
			string filePath = GetManifestFilePath();
			CheckFileExist(filePath, true);
			using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.None)) {
				using (var gzipStream = new GZipStream(fileStream, CompressionMode.Decompress)) {
					using (var reader = new JsonDataReader(gzipStream)) {
						// Steps onto the top-level Packages collection and enters it, matching the
						// single collection SaveManifest writes.
						reader.Read();
						reader.ReadInto();
						while (reader.ReadNextCollectionItem()) {
							var package = new Package();
							Read(reader, package);
							package.InstallType = SysPackageInstallType.WasInstalled;
							Add(package, true);
						}
						reader.ReadOut();
					}
				}
			}
		}

		private void ReadPackageSchemas(DataReader reader, Package package) {
			// Reached from ReadProperties when the current property name matches; ReadInto and
			// ReadOut bracket the collection so the reader ends after it.
			reader.ReadInto();
			while (reader.ReadNextCollectionItem()) {
				var schema = new SchemaDescriptor();
				Read(reader, schema);
				package.AddSchema(schema);
			}
			reader.ReadOut();
		}

		private void ReadPackageAssemblies(DataReader reader, Package package) {
			reader.ReadInto();
			while (reader.ReadNextCollectionItem()) {
				var conteiner = new AssemblyDescriptor();
				Read(reader, conteiner);
				package.AddReferenceAssembly(conteiner);
			}
			reader.ReadOut();
		}

		private void ReadPackageSqlScripts(DataReader reader, Package package) {
			reader.ReadInto();
			while (reader.ReadNextCollectionItem()) {
				var scriptDescriptor = new SqlScriptDescriptor();
				Read(reader, scriptDescriptor);
				package.AddSqlScript(scriptDescriptor);
			}
			reader.ReadOut();
		}

		private void ReadPackageData(DataReader reader, Package package) {
			reader.ReadInto();
			while (reader.ReadNextCollectionItem()) {
				var packageData = new PackageSchemaDataDescriptor();
				Read(reader, packageData);
				package.AddPackageSchemaData(packageData);
			}
			reader.ReadOut();
		}

		private string GetManifestFileName() {
			// Gives "Manifest.gz", which serves both as the local file name and as the path
			// relative to the repository URI.
			return ManifestFileName + ".gz";
		}

		private string GetManifestFilePath() {
			return Path.Combine(StorageDirectoryPath, GetManifestFileName());
		}
		#endregion

		#region Methods: Protected
		protected override void LoadInternal() {
			LoadManifest();
			// Runs only after the manifest has been fully read, so every listed package is already
			// in the collection when dependencies are worked out.
			SpecifyDependencies();
		}

		protected override void Write(DataWriter writer, Package package) {
			// Write order need not match any read order, because ReadProperties dispatches on the
			// property name.
			base.Write(writer, package);
			WritePackageSchemas(writer, package);
			WritePackageAssemblies(writer, package);
			WritePackageSqlScripts(writer, package);
			WritePackageData(writer, package);
		}

		protected override bool ReadProperties(DataReader reader, Package package) {
			// Base properties are tried first; returning false for an unknown name leaves it to
			// the caller.
			if (base.ReadProperties(reader, package)) {
				return true;
			}
			switch (reader.CurrentName) {
				case PackageReferenceAssembliesListName:
					ReadPackageAssemblies(reader, package);
					break;
				case PackageSqlScriptsListName:
					ReadPackageSqlScripts(reader, package);
					break;
				case PackageSchemasListName:
					ReadPackageSchemas(reader, package);
					break;
				case PackageDataListName:
					ReadPackageData(reader, package);
					break;
				default:
					return false;
			}
			return true;
		}

		protected virtual void DownloadManifest() {
			// A file or directory at the storage path is removed, so the directory can always be
			// recreated empty.
			if (Directory.Exists(StorageDirectoryPath)) {
				Directory.Delete(StorageDirectoryPath, true);
			}
			if (File.Exists(StorageDirectoryPath)) {
				File.Delete(StorageDirectoryPath);
			}
			Directory.CreateDirectory(StorageDirectoryPath);
			// Resolves the manifest name against the normalized repository URI.
			var localPath = new Uri(_repositoryUri, GetManifestFileName());
			try {
				using (var webClient = new WebClient()) {
					webClient.DownloadFile(localPath, GetManifestFilePath());
				}
			} catch (Exception exeption) {
				// Any download failure is rethrown with a localized message naming the remote URI
				// and the storage directory, keeping the original exception as the inner one.
				throw new Exception(string.Format(
					new LocalizableString(ResourceManagerName, "RepositoryPackageStorage.Exception.DownloadManifestFile"), 
					localPath, StorageDirectoryPath), exeption);
			}
		}
		#endregion

		#region Methods: Public

		public override IPackageContentProvider GetPackageContentProvider() {
			// The provider receives the same storage directory and slash-terminated repository URI
			// that this storage uses.
			return new PackageContentRepositoryProvider(StorageDirectoryPath, _repositoryUri);
		}

		public override bool Save(IPackageContentProvider packageContentProvider) {
			// Zipping and the manifest rewrite happen only when the base save reports success.
			bool result = base.Save(packageContentProvider);
			if (result) {
				foreach (var package in Packages) {
					var packageDirectory = GetPackageDirectoryPath(package.Name);
					if (Directory.Exists(packageDirectory)) {
						// Packages without a directory under the storage path are skipped.
						CompressionUtilities.ZipDirectory(packageDirectory, true);
					}
				}
				// The manifest is written after all package directories have been zipped.
				SaveManifest();
			}
			return result;
		}

		#endregion

	}
}
