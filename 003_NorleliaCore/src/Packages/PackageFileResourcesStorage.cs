/*
 * Writes a package's localized resources as xml files under a Resources folder in the package
 * directory. Save writes core resources first, as flat files named manager.culture.xml. It then
 * writes schema resources, each into its own subdirectory as resource.culture.xml. If the package
 * lists resource descriptors, each descriptor not marked Deleted is fetched one at a time from the
 * content provider; otherwise all resources are fetched in bulk. If a source control client is
 * supplied, a schema resource directory missing under its current name but present under an old or
 * manager-less name is moved through that client rather than created anew.
 */
namespace Norlelia.Core.Packages
{

	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.Immutable;
	using System.Diagnostics;
	using System.IO;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using global::Common.Logging;
	using Norlelia.Common;
	using Norlelia.Core.DesignMode;

	#endregion

	/// <summary>
	/// Saves package resources info as xml-files in files storage.
	/// </summary>
	internal class PackageFileResourcesStorage : PackageResourcesStorage
	{

		#region Fields: Private

		private readonly ILog _log = LogManager.GetLogger<PackageFileResourcesStorage>();

		private readonly string _packageDirectoryPath;

		private readonly Package _package;

		private readonly IPackageContentProvider _contentProvider;

		private readonly ISvnClient _svnClient;

		/// <summary>
		/// Created lazily on first use through the ResourceNameParser property.
		/// </summary>
		private IResourceNameParser _resourceNameParser;

		#endregion

		#region Constructors: Public

		public PackageFileResourcesStorage(string packageDirectoryPath, Package package,
				IPackageContentProvider contentProvider, ISvnClient svnClient = null) {
			_packageDirectoryPath = packageDirectoryPath;
			_package = package;
			_contentProvider = contentProvider;
			_svnClient = svnClient;
		}

		#endregion

		#region Properties: Private

		private IResourceNameParser ResourceNameParser {
			get { return _resourceNameParser ?? (_resourceNameParser = new ResourceNameParser()); }
		}

		/// <summary>
		/// Rename detection in SavePackageSchemaResource only runs when a client was passed to the
		/// constructor.
		/// </summary>
		private bool IsSvnClientNotEmpty => _svnClient != null;

		#endregion

		#region Methods: Private

		private static string AddFileExtension(string fileName, string extension) {
			return fileName + extension;
		}

		[DebuggerStepThrough]
		private void LogOperationStart([CallerMemberName] string operation = "") {
			_log.DebugFormat("--> {0}.{1}", GetType().Name, operation);
		}

		[DebuggerStepThrough]
		private void LogOperationEnd([CallerMemberName] string operation = "") {
			_log.DebugFormat("<-- {0}.{1}", GetType().Name, operation);
		}

		/// <summary>
		/// FileMode.Create replaces any existing file. The source is rewound to position zero
		/// first, so the copy starts at the beginning of the buffer.
		/// </summary>
		private void SaveToFile(string filePath, Stream sourceStream) {
			using (Stream filestream = new FileStream(filePath, FileMode.Create)) {
				sourceStream.Position = 0;
				sourceStream.Write(filestream);
				filestream.Flush();
			}
		}

		/// <summary>
		/// The directory is created only when it does not exist yet, and its path is returned
		/// either way.
		/// </summary>
		private string CreateResourcesDirectory(string parentDirectoryPath) {
			string resourcesPath = Path.Combine(parentDirectoryPath, "Resources");
			if (!Directory.Exists(resourcesPath)) {
				CreateDirectory(resourcesPath);
			}
			return resourcesPath;
		}

		/// <summary>
		/// With no core descriptors this falls back to the bulk save. Otherwise each descriptor not
		/// marked Deleted is loaded on its own, and null or empty content writes no file. For
		/// example, manager "Main" with culture "en-US" goes to Resources/Main.en-US.xml.
		/// </summary>
		private void SavePackageCoreResourcesWithChecksum() {
			IEnumerable<CoreResourceDescriptor> coreResourceDescriptors = _package.CoreResources;
			if (!coreResourceDescriptors.Any()) {
				SavePackageCoreResources();
				return;
			}
			string resourcesPath = CreateResourcesDirectory(_packageDirectoryPath);
			foreach (CoreResourceDescriptor coreResourceDescriptor in coreResourceDescriptors) {
				if (coreResourceDescriptor.State == PackageStorageObjectState.Deleted) {
					continue;
				}
				string managerName = coreResourceDescriptor.Name;
				string cultureName = coreResourceDescriptor.CultureName;
				var resource = _contentProvider.GetCoreResource(_package, managerName, cultureName);
				if (resource.IsNullOrEmpty()) {
					continue;
				}
				string resourceFilePath = Path.Combine(resourcesPath, GetCultureCoreResourceFileName(managerName, cultureName));
				using (Stream sourceStream = new MemoryStream(resource)) {
					SaveToFile(resourceFilePath, sourceStream);
				}
			}
		}

		private void SavePackageCoreResources() {
			// The outer key is the manager name and the inner key is the culture name.
			IDictionary<string, IDictionary<string, byte[]>> resources = _contentProvider.GetCoreResources(_package);
			string resourcesPath = CreateResourcesDirectory(_packageDirectoryPath);
			foreach (var managerEntry in resources) {
				foreach (KeyValuePair<string, byte[]> cultureEntry in managerEntry.Value) {
					var resource = cultureEntry.Value;
					if (resource.IsNullOrEmpty()) {
						continue;
					}
					string resourceFilePath = Path.Combine(resourcesPath,
						GetCultureCoreResourceFileName(managerEntry.Key, cultureEntry.Key));
					using (Stream sourceStream = new MemoryStream(resource)) {
						SaveToFile(resourceFilePath, sourceStream);
					}
				}
			}
		}

		/// <summary>
		/// For each descriptor not marked Deleted, the manager name is shortened and combined with
		/// the schema name into a directory name. The old directory name is computed only when the
		/// descriptor is renamed, so it can be found and moved. Errors are caught per item and
		/// passed to HandleItemOperationException, so the loop goes on to the next descriptor
		/// unless that handler throws.
		/// </summary>
		private void SavePackageResourcesWithChecksum() {
			IEnumerable<SchemaResourceDescriptor> schemaReferenceDescriptors = _package.SchemaResources;
			if (!schemaReferenceDescriptors.Any()) {
				SavePackageResources();
				return;
			}
			foreach (SchemaResourceDescriptor schemaResourceDescriptor in schemaReferenceDescriptors) {
				if (schemaResourceDescriptor.State == PackageStorageObjectState.Deleted) {
					continue;
				}
				string managerName = schemaResourceDescriptor.ManagerName;
				string shortManagerName = ResourceNameParser.GetShortManagerName(managerName);
				string cultureName = schemaResourceDescriptor.CultureName;
				string resourceDirectoryName =
					FileDesignModePathBuilder.GetResourceDirectoryName(schemaResourceDescriptor.Name, shortManagerName);
				string oldResourceDirectoryName = schemaResourceDescriptor.IsRenamed
					? FileDesignModePathBuilder.GetResourceDirectoryName(schemaResourceDescriptor.OldName, shortManagerName)
					: null;
				try {
					var resource = _contentProvider.GetSchemaResource(_package,
						schemaResourceDescriptor.Name, cultureName, managerName);
					SavePackageSchemaResource(resourceDirectoryName, resource, cultureName, oldResourceDirectoryName);
				} catch (Exception exception) {
					HandleItemOperationException(schemaResourceDescriptor, exception);
				}
			}
		}

		private void SavePackageResources() {
			// Outer keys are used directly as directory names. Null culture maps are skipped, and
			// no old name is passed, so only the manager-less fallback can trigger a move.
			IDictionary<string, IDictionary<string, byte[]>> resources = _contentProvider.GetPackageResources(_package);
			foreach (var item in resources) {
				IDictionary<string, byte[]> value = item.Value;
				if (value == null) {
					continue;
				}
				foreach (var cultureEntry in value) {
					SavePackageSchemaResource(item.Key, cultureEntry.Value, cultureEntry.Key);
				}
			}
		}

		/// <summary>
		/// Keeps only the text before the first dot of the directory name. For example,
		/// "Account.Sys" resolves to Resources/Account.
		/// </summary>
		private string GetPathWithoutManager(string resourceDirectoryName, string resourcesPath) {
			string schemaName = ResourceNameParser.FindSchemaNameFromDirectoryName(resourceDirectoryName);
			return Path.Combine(resourcesPath, schemaName);
		}

		/// <summary>
		/// Null or empty content returns before any directory is touched.
		/// </summary>
		private void SavePackageSchemaResource(string resourceDirectoryName, byte[] resource, string cultureName,
				string oldResourceDirectoryName = null) {
			if (resource.IsNullOrEmpty()) {
				return;
			}
			string resourcesPath = Path.Combine(_packageDirectoryPath, "Resources");
			string resourceDirectoryPath = Path.Combine(resourcesPath, resourceDirectoryName);
			string oldResourceDirectoryPath = null;
			var isRename = false;
			// A move is considered only when the target directory is missing and a client exists.
			// The old path is tried as given, then without its manager part. Without an old name,
			// the current name without its manager part is tried instead. For example, target
			// "Account.Sys" missing but "Account" present leads to a move of "Account".
			if (!Directory.Exists(resourceDirectoryPath) && IsSvnClientNotEmpty) {
				if (oldResourceDirectoryName.IsNotNullOrEmpty()) {
					oldResourceDirectoryPath = Path.Combine(resourcesPath, oldResourceDirectoryName);
					if (!Directory.Exists(oldResourceDirectoryPath)) {
						oldResourceDirectoryPath = GetPathWithoutManager(oldResourceDirectoryName, resourcesPath);
					}
				} else {
					oldResourceDirectoryPath = GetPathWithoutManager(resourceDirectoryName, resourcesPath);
				}
				if (Directory.Exists(oldResourceDirectoryPath)) {
					isRename = true;
				}
			}
			// Otherwise the target directory is created; Directory.CreateDirectory does nothing if
			// it already exists.
			if (isRename) {
				_svnClient.Move(oldResourceDirectoryPath, resourceDirectoryPath);
			} else {
				CreateDirectory(resourceDirectoryPath);
			}
			string resourceFilePath = Path.Combine(resourceDirectoryPath, GetCultureResourceFileName(cultureName));
			using (var sourceStream = new MemoryStream(resource)) {
				SaveToFile(resourceFilePath, sourceStream);
			}
		}

		#endregion

		#region Method: Protected

		/// <summary>
		/// Creates directory by given path.
		/// </summary>
		/// <param name="directoryPath">Directory path.</param>
		protected virtual void CreateDirectory(string directoryPath) {
			// Virtual, so subclasses can change how directories are created;
			// CreateResourcesDirectory and SavePackageSchemaResource both go through it.
			Directory.CreateDirectory(directoryPath);
		}

		#endregion

		#region Method: Internal

		/// <summary>
		/// For example, culture "en-US" gives "resource.en-US.xml".
		/// </summary>
		internal static string GetCultureResourceFileName(string cultureName) {
			return AddFileExtension((string.Format("{0}.{1}", "resource", cultureName)),
				".xml");
		}

		/// <summary>
		/// For example, manager "Main" and culture "en-US" give "Main.en-US.xml".
		/// </summary>
		internal static string GetCultureCoreResourceFileName(string managerName, string cultureName) {
			return AddFileExtension((string.Format("{0}.{1}", managerName, cultureName)),
				".xml");
		}

		#endregion

		#region Method: Public

		/// <summary>
		/// <see cref="PackageResourcesStorage.Save"/>
		/// </summary>
		public override void Save() {
			LogOperationStart();
			// Core resources are written before schema resources, inside the debug log start and
			// end markers.
			SavePackageCoreResourcesWithChecksum();
			SavePackageResourcesWithChecksum();
			LogOperationEnd();
		}

		#endregion

	}
}
