/*
 * Reads and writes packages as a folder tree of JSON descriptor files and content files, one
 * folder a package under StorageDirectoryPath. Loading reads each package folder's descriptor.json
 * into a Package, then, as LoadOptions ask, the descriptors in its Schemas, Assemblies, SqlScripts
 * and Data folders. Links such as schema parents, dependencies and data schemas are first read as
 * stubs holding UId and Name, and are bound only after every folder is read. Saving visits only
 * changed packages. It removes the folders of deleted packages and elements and rewrites each
 * changed element's folder from an IPackageContentProvider. Each item runs through
 * SafeItemOperation, and Save returns false when ItemErrors holds any entry.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Common.IO;
	using Norlelia.Core.DesignMode;
	using Norlelia.IO;

	#region Class: PackageFileStorage

	/// <summary>
	/// Package storage kept in a folder: one folder a package, with its descriptor and the folders of
	/// its schemas, assemblies, SQL scripts and data.
	/// </summary>
	/// <remarks>
	/// Layout of a package folder:
	/// <code>
	/// &lt;Package&gt;/descriptor.json
	/// &lt;Package&gt;/Schemas/&lt;Schema&gt;/descriptor.json, metadata.json, properties.json, &lt;Schema&gt;.cs|.js|.less
	/// &lt;Package&gt;/Assemblies/&lt;Assembly&gt;/descriptor.json, &lt;Assembly&gt;.dll
	/// &lt;Package&gt;/SqlScripts/&lt;Script&gt;/descriptor.json, &lt;Script&gt;.sql
	/// &lt;Package&gt;/Data/&lt;Data&gt;/descriptor.json, data.json, filter.json, Localization/data.&lt;culture&gt;.json
	/// &lt;Package&gt;/Resources/...
	/// </code>
	/// Each descriptor.json holds one object named "Descriptor".
	/// </remarks>
	public class PackageFileStorage : PackageStorage
	{

		#region Constants: Protected

		/// <summary>
		/// These names make up the on-disk layout; the loaders find folders and files only by them,
		/// so changing one leaves existing storages unread.
		/// </summary>
		protected const string DescriptorFileName = "descriptor.json";
		/// <summary>
		/// ReadDescriptorFile rejects a file whose first name is not this one, so every descriptor
		/// writer and reader must agree on it.
		/// </summary>
		protected const string DescriptorPropertyName = "Descriptor";
		protected const string SchemasDirectoryName = "Schemas";
		protected const string AssembliesDirectoryName = "Assemblies";
		protected const string SqlScriptsDirectoryName = "SqlScripts";
		protected const string DataDirectoryName = "Data";
		protected const string ResourcesDirectoryName = "Resources";
		protected const string LocalizationDirectoryName = "Localization";
		protected const string MetaDataFileName = "metadata.json";
		protected const string PropertiesFileName = "properties.json";
		protected const string DataFileName = "data.json";
		protected const string FilterFileName = "filter.json";

		#endregion

		#region Constants: Private

		/// <summary>
		/// Property names shared by the Write and Read methods below; a name that differs between
		/// the two leaves that value unread when the file is loaded again.
		/// </summary>
		private const string UIdPropertyName = "UId";
		private const string NamePropertyName = "Name";
		private const string PackageVersionPropertyName = "PackageVersion";
		private const string ModifiedOnUtcPropertyName = "ModifiedOnUtc";
		private const string MaintainerPropertyName = "Maintainer";
		private const string DescriptionPropertyName = "Description";
		private const string DependsOnPropertyName = "DependsOn";
		private const string ParentPropertyName = "Parent";
		private const string ExtendParentPropertyName = "ExtendParent";
		private const string DenyExtendingPropertyName = "DenyExtending";
		private const string IncludeDependenciesSourcePropertyName = "IncludeDependenciesSource";
		private const string ManagerNamePropertyName = "ManagerName";
		private const string CaptionPropertyName = "Caption";
		private const string ChecksumPropertyName = "Checksum";
		private const string FullNamePropertyName = "FullName";
		private const string InstallTypePropertyName = "InstallType";
		private const string DBEngineTypePropertyName = "DBEngineType";
		private const string SchemaPropertyName = "Schema";
		private const string ColumnsPropertyName = "Columns";
		private const string ColumnUIdPropertyName = "ColumnUId";
		private const string ColumnNamePropertyName = "ColumnName";
		private const string IsKeyPropertyName = "IsKey";
		private const string IsForceUpdatePropertyName = "IsForceUpdate";
		private const string DependsOnScriptsPropertyName = "DependsOnScripts";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Created on first use by DataWriterSettings, so one settings instance serves every writer
		/// of this storage.
		/// </summary>
		private JsonDataWriterSettings _dataWriterSettings;
		/// <summary>
		/// Backing field of DirectoryWrapper; it stays null until that property is first read or
		/// set.
		/// </summary>
		private IDirectory _directoryWrapper;
		/// <summary>
		/// Filled by Read(DataReader, SchemaDescriptor): it maps each schema that has a Parent
		/// entry to a stub of that parent. SpecifySchemaParents replaces the stubs and empties it,
		/// so it is only meaningful between reading schemas and that call.
		/// </summary>
		private readonly Dictionary<SchemaDescriptor, SchemaDescriptor> _parentSchemaStubs =
			new Dictionary<SchemaDescriptor, SchemaDescriptor>();

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Only stores the path; no folder is read or created until loading or saving.
		/// </summary>
		public PackageFileStorage(string storageDirectoryPath) {
			StorageDirectoryPath = storageDirectoryPath;
		}

		#endregion

		#region Constructors: Protected

		/// <summary>
		/// Leaves StorageDirectoryPath null, so a subclass must set it before any path helper runs,
		/// because Path.Combine throws on a null path.
		/// </summary>
		protected PackageFileStorage() {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Folder that holds the package folders.
		/// </summary>
		public string StorageDirectoryPath { get; protected internal set; }

		#endregion

		#region Properties: Protected

		protected JsonDataWriterSettings DataWriterSettings {
			get {
				// The settings object is built once and then reused.
				return _dataWriterSettings ?? (_dataWriterSettings = new JsonDataWriterSettings());
			}
		}

		protected internal IDirectory DirectoryWrapper {
			get {
				// The default wrapper comes from IOFactory on first read unless another one was
				// assigned through the setter.
				return _directoryWrapper ?? (_directoryWrapper = IOFactory.Instance.GetDirectoryWrapper());
			}
			set {
				_directoryWrapper = value;
			}
		}

		/// <summary>
		/// When set, the schema sources (.cs, .js, .less) are written through it as well.
		/// </summary>
		protected internal ISchemaContentSaver SchemaContentSaver { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// A null stream means the provider has no content for that file, so no file is written.
		/// </summary>
		private static void WriteStream(string filePath, Stream stream) {
			if (stream == null) {
				return;
			}
			// The source stream is disposed here, so callers hand its ownership over with the
			// call.
			using (stream) {
				// FileMode.Create truncates a file that is already there, so old content never
				// survives past the new length.
				using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
					// A seekable stream is rewound in case the provider has already read it; a
					// non-seekable one is copied from wherever it stands.
					if (stream.CanSeek) {
						stream.Position = 0;
					}
					stream.CopyTo(fileStream);
				}
			}
		}

		/// <summary>
		/// Every descriptor file has the shape { "Descriptor": { ... } }; write fills the inner
		/// object, and an existing file is overwritten.
		/// </summary>
		private void WriteDescriptorFile(string directoryPath, Action<DataWriter> write) {
			string filePath = Path.Combine(directoryPath, DescriptorFileName);
			using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
				using (var writer = new JsonDataWriter(DataWriterSettings, fileStream)) {
					writer.WriteStartObject(DescriptorPropertyName);
					write(writer);
					writer.WriteFinishObject();
				}
			}
		}

		/// <summary>
		/// Returns false, without throwing, when the file is missing or its root name is not
		/// Descriptor; callers then skip that folder instead of failing the load.
		/// </summary>
		private bool ReadDescriptorFile(string directoryPath, Action<DataReader> read) {
			string filePath = Path.Combine(directoryPath, DescriptorFileName);
			if (!CheckFileExist(filePath, false)) {
				return false;
			}
			using (var fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				using (var reader = new JsonDataReader(fileStream)) {
					// Read returns the name of the first property, which must be the root object.
					if (reader.Read() != DescriptorPropertyName) {
						return false;
					}
					read(reader);
				}
			}
			return true;
		}

		/// <summary>
		/// Reads the properties of the object the reader stands on; <paramref name="readProperty"/>
		/// returns false for names it does not know, whose values are then skipped.
		/// </summary>
		private static void ReadObject(DataReader reader, Func<string, bool> readProperty) {
			// ReadInto enters the current object and yields its first property name; the loop ends
			// on a null or empty name, and ReadOut leaves the object so the caller goes on at the
			// next sibling.
			string name = reader.ReadInto();
			while (!string.IsNullOrEmpty(name)) {
				readProperty(name);
				name = reader.Read();
			}
			reader.ReadOut();
		}

		/// <summary>
		/// A missing folder yields no entries, so a package without, for example, a SqlScripts
		/// folder simply loads no scripts. Ordinal ordering keeps the load order the same on every
		/// machine; "B" comes before "a" because uppercase letters have lower code points.
		/// </summary>
		private static IEnumerable<string> GetSubDirectories(string directoryPath) {
			return Directory.Exists(directoryPath)
				? Directory.GetDirectories(directoryPath).OrderBy(path => path, StringComparer.Ordinal)
				: Enumerable.Empty<string>();
		}

		/// <summary>
		/// Fields common to every descriptor kind; a null checksum is written as an empty string.
		/// </summary>
		private void WritePrimaryInfo(DataWriter writer, Descriptor descriptor) {
			writer.WriteValue(UIdPropertyName, descriptor.UId, Guid.Empty);
			writer.WriteValue(NamePropertyName, descriptor.Name, string.Empty);
			writer.WriteValue(ModifiedOnUtcPropertyName, descriptor.ModifiedOnUtc, DateTime.MinValue);
			writer.WriteValue(ChecksumPropertyName, descriptor.Checksum ?? string.Empty, string.Empty);
		}

		/// <summary>
		/// Matches on reader.CurrentName, and true tells the caller the value was taken.
		/// ModifiedOnUtc goes through ToUniversalTime, which treats a value of unspecified kind as
		/// local time.
		/// </summary>
		private bool ReadPrimaryInfo(DataReader reader, Descriptor descriptor) {
			switch (reader.CurrentName) {
				case UIdPropertyName:
					descriptor.UId = reader.GetGuidValue();
					return true;
				case NamePropertyName:
					descriptor.Name = reader.GetStringValue();
					return true;
				case ModifiedOnUtcPropertyName:
					descriptor.ModifiedOnUtc = reader.GetDateTimeValue().ToUniversalTime();
					return true;
				case ChecksumPropertyName:
					descriptor.Checksum = reader.GetStringValue();
					return true;
				default:
					return false;
			}
		}

		/// <summary>
		/// Builds a stub that holds only the primary fields of the linked schema; any other
		/// properties inside the link are not kept.
		/// </summary>
		private SchemaDescriptor ReadSchemaLink(DataReader reader) {
			var schema = new SchemaDescriptor();
			ReadObject(reader, name => ReadPrimaryInfo(reader, schema));
			return schema;
		}

		/// <summary>
		/// Package links keep PackageVersion as well as the primary fields, matching what
		/// Write(DataWriter, Package) stores for each dependency.
		/// </summary>
		private Package ReadPackageLink(DataReader reader) {
			var package = new Package();
			ReadObject(reader, name => {
				if (ReadPrimaryInfo(reader, package)) {
					return true;
				}
				if (name == PackageVersionPropertyName) {
					package.PackageVersion = reader.GetStringValue();
					return true;
				}
				return false;
			});
			return package;
		}

		/// <summary>
		/// Each dependency is replaced by an already loaded package with the same UId when
		/// FindPackageByUId finds one. Packages in folders read later are not loaded yet, so their
		/// stubs stay until LoadInternal calls SpecifyDependencies.
		/// </summary>
		private void ReadPackageDependencies(DataReader reader, Package package) {
			reader.ReadInto();
			while (reader.ReadNextCollectionItem()) {
				Package dependency = ReadPackageLink(reader);
				package.AddDependency(FindPackageByUId(dependency.UId) ?? dependency);
			}
			reader.ReadOut();
		}

		/// <summary>
		/// A schema folder without a readable descriptor.json is skipped and adds nothing to the
		/// package.
		/// </summary>
		private void LoadSchemas(Package package, string packageDirectoryPath) {
			foreach (string schemaDirectoryPath in GetSubDirectories(GetSchemasDirectoryPath(packageDirectoryPath))) {
				var schema = new SchemaDescriptor();
				if (ReadDescriptorFile(schemaDirectoryPath, reader => Read(reader, schema))) {
					package.AddSchema(schema);
				}
			}
		}

		/// <summary>
		/// Like schemas, each assembly folder yields one descriptor, and folders that fail
		/// ReadDescriptorFile are skipped.
		/// </summary>
		private void LoadReferenceAssemblies(Package package, string packageDirectoryPath) {
			string assembliesPath = GetReferenceAssembliesDirectoryPath(packageDirectoryPath);
			foreach (string assemblyDirectoryPath in GetSubDirectories(assembliesPath)) {
				var assembly = new AssemblyDescriptor();
				if (ReadDescriptorFile(assemblyDirectoryPath, reader => Read(reader, assembly))) {
					package.AddReferenceAssembly(assembly);
				}
			}
		}

		/// <summary>
		/// Script dependencies read here are UId and Name stubs until SpecifySqlScriptDependency
		/// runs.
		/// </summary>
		private void LoadSqlScripts(Package package, string packageDirectoryPath) {
			foreach (string scriptDirectoryPath in GetSubDirectories(GetSqlScriptsDirectoryPath(packageDirectoryPath))) {
				var sqlScript = new SqlScriptDescriptor();
				if (ReadDescriptorFile(scriptDirectoryPath, reader => Read(reader, sqlScript))) {
					package.AddSqlScript(sqlScript);
				}
			}
		}

		/// <summary>
		/// The Schema link of each data descriptor stays a stub until SpecifyPackageSchemaData
		/// runs.
		/// </summary>
		private void LoadPackageData(Package package, string packageDirectoryPath) {
			foreach (string dataDirectoryPath in GetSubDirectories(GetSchemaDatasDirectoryPath(packageDirectoryPath))) {
				var schemaData = new PackageSchemaDataDescriptor();
				if (ReadDescriptorFile(dataDirectoryPath, reader => Read(reader, schemaData))) {
					package.AddPackageSchemaData(schemaData);
				}
			}
		}

		/// <summary>
		/// Parents and scripts read from files are stubs holding the UId only; they are bound to the
		/// loaded instances here, when every package of the storage is in.
		/// </summary>
		private void SpecifySchemaParents() {
			// When several packages hold a schema with the same UId, the first in Packages order
			// becomes the parent target.
			Dictionary<Guid, SchemaDescriptor> schemas = Packages.SelectMany(package => package.Schemas)
				.GroupBy(schema => schema.UId).ToDictionary(group => group.Key, group => group.First());
			foreach (KeyValuePair<SchemaDescriptor, SchemaDescriptor> pair in _parentSchemaStubs) {
				SchemaDescriptor parent;
				// A parent not found among the loaded schemas keeps its stub, which has only UId,
				// Name, ModifiedOnUtc and Checksum filled.
				pair.Key.Parent = schemas.TryGetValue(pair.Value.UId, out parent) ? parent : pair.Value;
			}
			// Cleared so that a later load does not bind stubs left over from this one.
			_parentSchemaStubs.Clear();
		}

		private void SaveDescriptor(Package package, string packageDirectoryPath) {
			WriteDescriptorFile(packageDirectoryPath, writer => Write(writer, package));
		}

		/// <summary>
		/// Only descriptors flagged IsDeleted lose their folder, which is found by the descriptor's
		/// current Name; a missing folder is ignored.
		/// </summary>
		private void DeleteItemDirectories(string itemsDirectoryPath, IEnumerable<Descriptor> descriptors) {
			foreach (Descriptor descriptor in descriptors.Where(item => item.IsDeleted).ToList()) {
				string itemDirectoryPath = Path.Combine(itemsDirectoryPath, descriptor.Name);
				if (Directory.Exists(itemDirectoryPath)) {
					Directory.Delete(itemDirectoryPath, true);
				}
			}
		}

		/// <summary>
		/// Directory.GetFiles with no search option returns top-level files only, so subfolders
		/// such as Localization stay, and their files are overwritten by name.
		/// </summary>
		private void DeleteDirectoryFiles(string directoryPath) {
			if (!Directory.Exists(directoryPath)) {
				return;
			}
			foreach (string filePath in GetDirectoryFilesToDelete(directoryPath)) {
				File.Delete(filePath);
			}
		}

		/// <summary>
		/// The folder is rewritten only for schemas that are changed and not deleted; unchanged
		/// schemas keep their files as they are.
		/// </summary>
		private void SaveSchemas(Package package, string packageDirectoryPath, IPackageContentProvider contentProvider) {
			string schemasDirectoryPath = CreateSchemasDirectory(packageDirectoryPath);
			DeleteItemDirectories(schemasDirectoryPath, package.Schemas);
			foreach (SchemaDescriptor schema in package.Schemas.Where(item => item.IsChanged && !item.IsDeleted)) {
				SafeItemOperation(schema, () => {
					OnSchemaSaving(package, schema);
					string schemaDirectoryPath = GetSchemaDirectoryPath(packageDirectoryPath, schema.Name);
					// The rename move must come before CreateDirectory, because MoveDirectory does
					// nothing once the target exists, which would leave the old folder in place
					// beside an empty new one.
					MoveDirectory(packageDirectoryPath, schema, schemaDirectoryPath);
					CreateDirectory(schemaDirectoryPath);
					// The folder is emptied before writing, so sources the schema no longer has do
					// not remain beside the new ones.
					DeleteDirectoryFiles(schemaDirectoryPath);
					WriteDescriptorFile(schemaDirectoryPath, writer => Write(writer, schema));
					WriteStream(Path.Combine(schemaDirectoryPath, MetaDataFileName),
						contentProvider.GetSchemaMetaData(package, schema));
					IDictionary<string, string> properties = contentProvider.GetSchemaProperties(package, schema);
					// properties.json is written only for a non-empty set; because the folder was
					// just cleared, an empty set leaves no properties file.
					if (properties != null && properties.Count > 0) {
						WriteProperties(Path.Combine(schemaDirectoryPath, PropertiesFileName), properties);
					}
					SaveSchemaContent(package, schema, contentProvider);
					OnSchemaSaved(package, schema);
				});
			}
		}

		/// <summary>
		/// Writes one root object named Properties with a string value per key.
		/// </summary>
		private void WriteProperties(string filePath, IDictionary<string, string> properties) {
			using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
				using (var writer = new JsonDataWriter(DataWriterSettings, fileStream)) {
					writer.WriteStartObject("Properties");
					foreach (KeyValuePair<string, string> property in properties) {
						writer.WriteValue(property.Key, property.Value, null);
					}
					writer.WriteFinishObject();
				}
			}
		}

		private void SaveReferenceAssemblies(Package package, string packageDirectoryPath,
				IPackageContentProvider contentProvider) {
			string assembliesDirectoryPath = CreateAssembliesDirectory(packageDirectoryPath);
			DeleteItemDirectories(assembliesDirectoryPath, package.ReferenceAssemblies);
			// Each changed assembly is written as descriptor.json plus a .dll named after the
			// assembly's Name, for example Foo gives Foo.dll.
			foreach (AssemblyDescriptor assembly in package.ReferenceAssemblies.Where(item => item.IsChanged && !item.IsDeleted)) {
				SafeItemOperation(assembly, () => {
					string assemblyDirectoryPath = Path.Combine(assembliesDirectoryPath, assembly.Name);
					CreateDirectory(assemblyDirectoryPath);
					WriteDescriptorFile(assemblyDirectoryPath, writer => Write(writer, assembly));
					WriteStream(Path.Combine(assemblyDirectoryPath, assembly.Name + ".dll"),
						contentProvider.GetReferenceAssembly(package, assembly));
					OnAssemblySaved(package, assembly);
				});
			}
		}

		private void SaveSqlScripts(Package package, string packageDirectoryPath, IPackageContentProvider contentProvider) {
			string scriptsDirectoryPath = CreateSqlScriptsDirectory(packageDirectoryPath);
			DeleteItemDirectories(scriptsDirectoryPath, package.SqlScripts);
			foreach (SqlScriptDescriptor sqlScript in package.SqlScripts.Where(item => item.IsChanged && !item.IsDeleted)) {
				SafeItemOperation(sqlScript, () => {
					// The folder path comes from the virtual GetFullSqlScriptDirectoryPath by
					// package name rather than from scriptsDirectoryPath, so an override can place
					// scripts elsewhere.
					string scriptDirectoryPath = GetFullSqlScriptDirectoryPath(package.Name, sqlScript.Name);
					CreateDirectory(scriptDirectoryPath);
					WriteDescriptorFile(scriptDirectoryPath, writer => Write(writer, sqlScript));
					WriteStream(Path.Combine(scriptDirectoryPath, sqlScript.Name + ".sql"),
						contentProvider.GetSqlScript(package, sqlScript));
					OnSqlScriptSaved(package, sqlScript);
				});
			}
		}

		private void SavePackageData(Package package, string packageDirectoryPath, IPackageContentProvider contentProvider) {
			string dataDirectoryPath = CreatePackageDataDirectory(packageDirectoryPath);
			DeleteItemDirectories(dataDirectoryPath, package.PackageData);
			foreach (PackageSchemaDataDescriptor schemaData in package.PackageData.Where(item => item.IsChanged && !item.IsDeleted)) {
				SafeItemOperation(schemaData, () => {
					// As with scripts, the data folder path comes from a virtual method by package
					// name; the folder is then emptied before its files are written again.
					string schemaDataDirectoryPath = GetFullSchemaDataDirectoryPath(package.Name, schemaData.Name);
					CreateDirectory(schemaDataDirectoryPath);
					DeleteDirectoryFiles(schemaDataDirectoryPath);
					WriteDescriptorFile(schemaDataDirectoryPath, writer => Write(writer, schemaData));
					WriteStream(Path.Combine(schemaDataDirectoryPath, DataFileName),
						contentProvider.GetPackageSchemaData(package, schemaData));
					WriteStream(Path.Combine(schemaDataDirectoryPath, FilterFileName),
						contentProvider.GetPackageSchemaDataFilter(package, schemaData));
					// Each culture key becomes one file under Localization; key "en-US" gives
					// Localization/data.en-US.json. No Localization folder is made when the
					// provider returns null or nothing.
					Dictionary<string, Stream> localization =
						contentProvider.GetPackageSchemaDataLocalization(package, schemaData);
					if (localization != null && localization.Count > 0) {
						string localizationPath = Path.Combine(schemaDataDirectoryPath, LocalizationDirectoryName);
						CreateDirectory(localizationPath);
						foreach (KeyValuePair<string, Stream> culture in localization) {
							WriteStream(Path.Combine(localizationPath, "data." + culture.Key + ".json"), culture.Value);
						}
					}
					OnSchemaDataSaved(package, schemaData);
				});
			}
		}

		private void SaveResources(Package package, string packageDirectoryPath, IPackageContentProvider contentProvider) {
			// Resources are written only when at least one schema or core resource is changed, and
			// then all of them are written in a single operation recorded against the package.
			if (!package.SchemaResources.Any(resource => resource.IsChanged)
					&& !package.CoreResources.Any(resource => resource.IsChanged)) {
				return;
			}
			SafeItemOperation(package, () => {
				new PackageFileResourcesStorage(packageDirectoryPath, package, contentProvider).Save();
				OnResourceSaved(package);
			});
		}

		/// <summary>
		/// A deleted package loses its whole folder recursively and triggers no saving hooks.
		/// </summary>
		private void SavePackage(Package package, IPackageContentProvider contentProvider) {
			string packageDirectoryPath = GetPackageDirectoryPath(package.Name);
			if (package.IsDeleted) {
				if (Directory.Exists(packageDirectoryPath)) {
					Directory.Delete(packageDirectoryPath, true);
				}
				return;
			}
			// The descriptor is written before the element folders. Elements go in the order
			// schemas, assemblies, scripts, data, then resources, each kind within the same
			// package folder.
			OnPackageSaving(package);
			CreateDirectory(packageDirectoryPath);
			SaveDescriptor(package, packageDirectoryPath);
			SaveSchemas(package, packageDirectoryPath, contentProvider);
			SaveReferenceAssemblies(package, packageDirectoryPath, contentProvider);
			SaveSqlScripts(package, packageDirectoryPath, contentProvider);
			SavePackageData(package, packageDirectoryPath, contentProvider);
			SaveResources(package, packageDirectoryPath, contentProvider);
			OnPackageSaved(package);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Checks that the file exists; when it does not and <paramref name="throwIfNotExists"/> is set,
		/// throws <see cref="FileNotFoundException"/>.
		/// </summary>
		protected bool CheckFileExist(string filePath, bool throwIfNotExists) {
			// The exception message comes from a localizable resource, and the path is passed as
			// the FileName of the exception.
			bool exists = File.Exists(filePath);
			if (!exists && throwIfNotExists) {
				throw new FileNotFoundException(string.Format(
					new LocalizableString(ResourceManagerName, "PackageFileStorage.Exception.FileNotFound"), filePath),
					filePath);
			}
			return exists;
		}

		protected void CreateDirectoryIfNotExists(string directoryPath) {
			if (!Directory.Exists(directoryPath)) {
				Directory.CreateDirectory(directoryPath);
			}
		}

		/// <summary>
		/// Virtual, and every folder the save path makes goes through it, so an override sees each
		/// one.
		/// </summary>
		protected virtual void CreateDirectory(string directoryPath) {
			CreateDirectoryIfNotExists(directoryPath);
		}

		/// <summary>
		/// Does nothing when the source is missing or the target already exists; an existing target
		/// is never merged or replaced.
		/// </summary>
		protected virtual void MoveDirectory(string sourceDirectoryPath, string targetDirectoryPath) {
			if (Directory.Exists(sourceDirectoryPath) && !Directory.Exists(targetDirectoryPath)) {
				Directory.Move(sourceDirectoryPath, targetDirectoryPath);
			}
		}

		/// <summary>
		/// Moves the folder of a renamed schema to its new name.
		/// </summary>
		protected virtual void MoveDirectory(string packageDirectoryPath, SchemaDescriptor schema,
				string schemaDirectoryPath) {
			// Only renamed schemas move; the old folder is found from OldName within the same
			// package.
			if (schema.IsRenamed) {
				MoveDirectory(GetSchemaDirectoryPath(packageDirectoryPath, schema.OldName), schemaDirectoryPath);
			}
		}

		/// <summary>
		/// A package folder is named exactly after the package, so renaming a package points to a
		/// different folder.
		/// </summary>
		protected virtual string GetPackageDirectoryPath(string packageName) {
			return Path.Combine(StorageDirectoryPath, packageName);
		}

		protected string GetSchemasDirectoryPath(string parentDirectoryPath) {
			return Path.Combine(parentDirectoryPath, SchemasDirectoryName);
		}

		protected string GetSchemaDirectoryPath(string packageDirectoryPath, string schemaName) {
			return Path.Combine(GetSchemasDirectoryPath(packageDirectoryPath), schemaName);
		}

		protected string GetReferenceAssembliesDirectoryPath(string parentDirectoryPath) {
			return Path.Combine(parentDirectoryPath, AssembliesDirectoryName);
		}

		protected string GetSqlScriptsDirectoryPath(string parentDirectoryPath) {
			return Path.Combine(parentDirectoryPath, SqlScriptsDirectoryName);
		}

		protected string GetSchemaDatasDirectoryPath(string parentDirectoryPath) {
			return Path.Combine(parentDirectoryPath, DataDirectoryName);
		}

		protected virtual string GetFullSchemaDataDirectoryPath(string packageName, string name) {
			return Path.Combine(GetSchemaDatasDirectoryPath(GetPackageDirectoryPath(packageName)), name);
		}

		protected virtual string GetFullSqlScriptDirectoryPath(string packageName, string name) {
			return Path.Combine(GetSqlScriptsDirectoryPath(GetPackageDirectoryPath(packageName)), name);
		}

		protected virtual string CreateSchemasDirectory(string parentDirectoryPath) {
			string directoryPath = GetSchemasDirectoryPath(parentDirectoryPath);
			CreateDirectory(directoryPath);
			return directoryPath;
		}

		protected virtual string CreateAssembliesDirectory(string parentDirectoryPath) {
			string directoryPath = GetReferenceAssembliesDirectoryPath(parentDirectoryPath);
			CreateDirectory(directoryPath);
			return directoryPath;
		}

		protected virtual string CreateSqlScriptsDirectory(string parentDirectoryPath) {
			string directoryPath = GetSqlScriptsDirectoryPath(parentDirectoryPath);
			CreateDirectory(directoryPath);
			return directoryPath;
		}

		protected virtual string CreatePackageDataDirectory(string parentDirectoryPath) {
			string directoryPath = GetSchemaDatasDirectoryPath(parentDirectoryPath);
			CreateDirectory(directoryPath);
			return directoryPath;
		}

		/// <summary>
		/// Files removed from a schema or data folder before it is written again.
		/// </summary>
		protected virtual IEnumerable<string> GetDirectoryFilesToDelete(string directoryPath) {
			// Top-level files only; see DeleteDirectoryFiles.
			return Directory.GetFiles(directoryPath);
		}

		/// <summary>
		/// Package folders of the storage.
		/// </summary>
		protected virtual IEnumerable<string> GetStorageDirectories() {
			// Every subfolder of the storage is taken as a candidate package; folders without a
			// package descriptor are dropped later in LoadPackage.
			return GetSubDirectories(StorageDirectoryPath);
		}

		/// <summary>
		/// Writes the sources of the schema (.cs, .js, .less) beside its descriptor.
		/// </summary>
		protected virtual void SaveSchemaContent(Package package, SchemaDescriptor schema,
				IPackageContentProvider contentProvider) {
			// The schema folder is recomputed from the package and schema names, so it must match
			// the folder SaveSchemas just wrote.
			string schemaDirectoryPath = GetSchemaDirectoryPath(GetPackageDirectoryPath(package.Name), schema.Name);
			WriteStream(Path.Combine(schemaDirectoryPath, schema.Name + ".cs"), contentProvider.GetSchemaCs(package, schema));
			WriteStream(Path.Combine(schemaDirectoryPath, schema.Name + ".js"), contentProvider.GetSchemaJs(package, schema));
			WriteStream(Path.Combine(schemaDirectoryPath, schema.Name + ".less"),
				contentProvider.GetSchemaLess(package, schema));
		}

		/// <summary>
		/// Called after the packages are written; a working copy storage hands the changes to source
		/// control here.
		/// </summary>
		protected virtual void ApplyChanges() {
		}

		/// <summary>
		/// Returns the base change collection unchanged; overrides can add changes of their own.
		/// </summary>
		protected virtual PackageStorageChangeCollection GetChanges() {
			return GetPackageStorageChangeCollection();
		}

		/// <summary>
		/// Sets the checksum of the schema from the files of its folder.
		/// </summary>
		protected void CalculateSchemaChecksum(SchemaDescriptor schema, string schemaDirectoryPath) {
			// The hash is taken through DirectoryWrapper, so an assigned wrapper decides how the
			// folder's files are read.
			schema.Checksum = new HashProvider(DirectoryWrapper).GetMD5HashByFolder(schemaDirectoryPath);
		}

		/// <summary>
		/// The DependsOn collection is always written, even when empty, and each entry holds UId,
		/// Name and PackageVersion, which ReadPackageLink reads back.
		/// </summary>
		protected virtual void Write(DataWriter writer, Package package) {
			WritePrimaryInfo(writer, package);
			writer.WriteValue(PackageVersionPropertyName, package.PackageVersion ?? string.Empty, string.Empty);
			writer.WriteValue(MaintainerPropertyName, package.Maintainer ?? string.Empty, string.Empty);
			writer.WriteValue(DescriptionPropertyName, package.Description ?? string.Empty, string.Empty);
			writer.WriteStartCollection(DependsOnPropertyName);
			foreach (Package dependency in package.DependsOn) {
				writer.WriteStartObject();
				writer.WriteValue(UIdPropertyName, dependency.UId, Guid.Empty);
				writer.WriteValue(NamePropertyName, dependency.Name, string.Empty);
				writer.WriteValue(PackageVersionPropertyName, dependency.PackageVersion ?? string.Empty, string.Empty);
				writer.WriteFinishObject();
			}
			writer.WriteFinishCollection();
		}

		protected virtual void Write(DataWriter writer, SchemaDescriptor schema) {
			WritePrimaryInfo(writer, schema);
			// Only UId and Name of the parent are stored; on load they come back as a stub that
			// SpecifySchemaParents binds.
			if (schema.Parent != null) {
				writer.WriteStartObject(ParentPropertyName);
				writer.WriteValue(UIdPropertyName, schema.Parent.UId, Guid.Empty);
				writer.WriteValue(NamePropertyName, schema.Parent.Name, string.Empty);
				writer.WriteFinishObject();
			}
			writer.WriteValue(ExtendParentPropertyName, schema.ExtendParent, false);
			writer.WriteValue(DenyExtendingPropertyName, schema.DenyExtending, false);
			writer.WriteValue(IncludeDependenciesSourcePropertyName, schema.IncludeDependenciesSource, false);
			writer.WriteValue(ManagerNamePropertyName, schema.ManagerName ?? string.Empty, string.Empty);
			writer.WriteValue(CaptionPropertyName, schema.Caption ?? string.Empty, string.Empty);
			writer.WriteValue(DescriptionPropertyName, schema.Description ?? string.Empty, string.Empty);
		}

		protected virtual void Write(DataWriter writer, AssemblyDescriptor assembly) {
			WritePrimaryInfo(writer, assembly);
			writer.WriteValue(FullNamePropertyName, assembly.FullName ?? string.Empty, string.Empty);
		}

		protected virtual void Write(DataWriter writer, SqlScriptDescriptor sqlScript) {
			WritePrimaryInfo(writer, sqlScript);
			// Enums are stored as integers, so reordering enum members changes the meaning of
			// saved files.
			writer.WriteValue(InstallTypePropertyName, (int)sqlScript.InstallType, -1);
			writer.WriteValue(DBEngineTypePropertyName, Convert.ToInt32(sqlScript.DBEngineType), -1);
			writer.WriteStartCollection(DependsOnScriptsPropertyName);
			// Dependencies are stored as UId and Name links only; SpecifySqlScriptDependency binds
			// them on load.
			foreach (SqlScriptDescriptor dependency in sqlScript.DependsOnScripts) {
				writer.WriteStartObject();
				writer.WriteValue(UIdPropertyName, dependency.UId, Guid.Empty);
				writer.WriteValue(NamePropertyName, dependency.Name, string.Empty);
				writer.WriteFinishObject();
			}
			writer.WriteFinishCollection();
		}

		protected virtual void Write(DataWriter writer, PackageSchemaDataDescriptor schemaData) {
			WritePrimaryInfo(writer, schemaData);
			writer.WriteValue(InstallTypePropertyName, (int)schemaData.InstallType, -1);
			// The Schema link is written only when set, so a descriptor without a schema loads
			// with Schema unset.
			if (schemaData.Schema != null) {
				writer.WriteStartObject(SchemaPropertyName);
				writer.WriteValue(UIdPropertyName, schemaData.Schema.UId, Guid.Empty);
				writer.WriteValue(NamePropertyName, schemaData.Schema.Name, string.Empty);
				writer.WriteFinishObject();
			}
			writer.WriteStartCollection(ColumnsPropertyName);
			foreach (PackageSchemaDataColumnDescriptor column in schemaData.Columns) {
				writer.WriteStartObject();
				writer.WriteValue(ColumnUIdPropertyName, column.ColumnUId, Guid.Empty);
				writer.WriteValue(ColumnNamePropertyName, column.ColumnName ?? string.Empty, string.Empty);
				writer.WriteValue(IsKeyPropertyName, column.IsKey, false);
				writer.WriteValue(IsForceUpdatePropertyName, column.IsForceUpdate, false);
				writer.WriteFinishObject();
			}
			writer.WriteFinishCollection();
		}

		/// <summary>
		/// Reads the property the reader stands on into the package; false for an unknown name.
		/// </summary>
		protected virtual bool ReadProperties(DataReader reader, Package package) {
			// Primary fields are tried first, so an override can call this base method and handle
			// only its own extra names.
			if (ReadPrimaryInfo(reader, package)) {
				return true;
			}
			switch (reader.CurrentName) {
				case PackageVersionPropertyName:
					package.PackageVersion = reader.GetStringValue();
					return true;
				case MaintainerPropertyName:
					package.Maintainer = reader.GetStringValue();
					return true;
				case DescriptionPropertyName:
					package.Description = reader.GetStringValue();
					return true;
				case DependsOnPropertyName:
					ReadPackageDependencies(reader, package);
					return true;
				default:
					return false;
			}
		}

		protected virtual void Read(DataReader reader, Package package) {
			// Every property name goes to ReadProperties, so overriding that method changes how
			// package descriptors are read.
			ReadObject(reader, name => ReadProperties(reader, package));
		}

		protected virtual void Read(DataReader reader, SchemaDescriptor schema) {
			ReadObject(reader, name => {
				if (ReadPrimaryInfo(reader, schema)) {
					return true;
				}
				switch (name) {
					case ParentPropertyName:
						// A stub is stored instead of setting Parent, because the parent may sit
						// in a package folder not read yet.
						_parentSchemaStubs[schema] = ReadSchemaLink(reader);
						return true;
					case ExtendParentPropertyName:
						schema.ExtendParent = reader.GetBoolValue();
						return true;
					case DenyExtendingPropertyName:
						schema.DenyExtending = reader.GetBoolValue();
						return true;
					case IncludeDependenciesSourcePropertyName:
						schema.IncludeDependenciesSource = reader.GetBoolValue();
						return true;
					case ManagerNamePropertyName:
						schema.ManagerName = reader.GetStringValue();
						return true;
					case CaptionPropertyName:
						schema.Caption = reader.GetStringValue();
						return true;
					case DescriptionPropertyName:
						schema.Description = reader.GetStringValue();
						return true;
					default:
						return false;
				}
			});
		}

		protected virtual void Read(DataReader reader, AssemblyDescriptor assembly) {
			ReadObject(reader, name => {
				if (ReadPrimaryInfo(reader, assembly)) {
					return true;
				}
				if (name == FullNamePropertyName) {
					assembly.FullName = reader.GetStringValue();
					return true;
				}
				return false;
			});
		}

		protected virtual void Read(DataReader reader, SqlScriptDescriptor sqlScript) {
			ReadObject(reader, name => {
				if (ReadPrimaryInfo(reader, sqlScript)) {
					return true;
				}
				switch (name) {
					case InstallTypePropertyName:
						// A cast from int accepts any stored number, defined in the enum or not.
						sqlScript.InstallType = (SysPackageSqlScriptInstallType)reader.GetIntValue();
						return true;
					case DBEngineTypePropertyName:
						sqlScript.DBEngineType = (DBEngineType)reader.GetIntValue();
						return true;
					case DependsOnScriptsPropertyName:
						reader.ReadInto();
						while (reader.ReadNextCollectionItem()) {
							var dependency = new SqlScriptDescriptor();
							// Each dependency is a new descriptor with only primary fields, added
							// to the script as is.
							ReadObject(reader, property => ReadPrimaryInfo(reader, dependency));
							sqlScript.AddDependency(dependency);
						}
						reader.ReadOut();
						return true;
					default:
						return false;
				}
			});
		}

		protected virtual void Read(DataReader reader, PackageSchemaDataDescriptor schemaData) {
			ReadObject(reader, name => {
				if (ReadPrimaryInfo(reader, schemaData)) {
					return true;
				}
				switch (name) {
					case InstallTypePropertyName:
						schemaData.InstallType = (SysPackageSchemaDataInstallType)reader.GetIntValue();
						return true;
					case SchemaPropertyName:
						// The linked schema is a stub with UId and Name until
						// SpecifyPackageSchemaData runs.
						schemaData.Schema = ReadSchemaLink(reader);
						return true;
					case ColumnsPropertyName:
						reader.ReadInto();
						while (reader.ReadNextCollectionItem()) {
							var column = new PackageSchemaDataColumnDescriptor();
							// Column properties are read by name, so their order in the file does
							// not matter; unknown names are left unread.
							ReadObject(reader, property => {
								switch (property) {
									case ColumnUIdPropertyName:
										column.ColumnUId = reader.GetGuidValue();
										return true;
									case ColumnNamePropertyName:
										column.ColumnName = reader.GetStringValue();
										return true;
									case IsKeyPropertyName:
										column.IsKey = reader.GetBoolValue();
										return true;
									case IsForceUpdatePropertyName:
										column.IsForceUpdate = reader.GetBoolValue();
										return true;
									default:
										return false;
								}
							});
							schemaData.AddColumn(column);
						}
						reader.ReadOut();
						return true;
					default:
						return false;
				}
			});
		}

		/// <summary>
		/// Reads the descriptor of the package in the folder given, without its elements; null when
		/// the folder holds no package descriptor.
		/// </summary>
		protected Package LoadPackageDescriptor(string packageDirectoryPath) {
			// InstallType comes from GetPackageInstallType rather than from the file, and State is
			// set to NotChanged after reading.
			var package = new Package();
			if (!ReadDescriptorFile(packageDirectoryPath, reader => Read(reader, package))) {
				return null;
			}
			package.InstallType = GetPackageInstallType();
			package.State = PackageStorageObjectState.NotChanged;
			return package;
		}

		/// <summary>
		/// Reads the package in the folder given with the elements that <see cref="PackageStorage.LoadOptions"/>
		/// ask for; null when the folder holds no package descriptor.
		/// </summary>
		protected Package LoadPackage(string packageDirectoryPath) {
			Package package = LoadPackageDescriptor(packageDirectoryPath);
			if (package == null) {
				return null;
			}
			// Each element kind is read only when its LoadOptions flag is set; with all flags off,
			// only the package descriptor is read.
			if (LoadOptions.LoadSchemas) {
				LoadSchemas(package, packageDirectoryPath);
			}
			if (LoadOptions.LoadReferenceAssemblies) {
				LoadReferenceAssemblies(package, packageDirectoryPath);
			}
			if (LoadOptions.LoadSqlScripts) {
				LoadSqlScripts(package, packageDirectoryPath);
			}
			if (LoadOptions.LoadPackageData) {
				LoadPackageData(package, packageDirectoryPath);
			}
			return package;
		}

		/// <summary>
		/// Reads every package folder of the storage, then binds dependencies, parents and data
		/// schemas to the loaded instances.
		/// </summary>
		protected override void LoadInternal() {
			// Each folder is read in its own SafeItemOperation, so a failing folder does not stop
			// the others.
			foreach (string packageDirectoryPath in GetStorageDirectories()) {
				// A folder that fails to read is recorded against a package without name, since its
				// descriptor could not be read.
				SafeItemOperation(new Package(), () => {
					Package package = LoadPackage(packageDirectoryPath);
					if (package != null) {
						Add(package, true);
					}
				});
			}
			// Binding runs only after every folder is read, because links can point into packages
			// read later. Dependencies, schema parents, data schemas and script dependencies are
			// bound in that order.
			SpecifyDependencies();
			SpecifySchemaParents();
			SpecifyPackageSchemaData();
			SpecifySqlScriptDependency();
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Install type given to the packages read from this storage.
		/// </summary>
		internal protected virtual SysPackageInstallType GetPackageInstallType() {
			// Packages read from a plain folder storage get Default; subclasses can return another
			// install type.
			return SysPackageInstallType.Default;
		}

		#endregion

		#region Methods: Public

		public override IPackageContentProvider GetPackageContentProvider() {
			// The content provider reads from the same folder that this storage writes.
			return new PackageContentFileProvider(StorageDirectoryPath);
		}

		/// <summary>
		/// Writes the changed packages (and in them the changed elements) into their folders; deleted
		/// packages and elements lose their folders. False when any item failed (see ItemErrors).
		/// </summary>
		public override bool Save(IPackageContentProvider packageContentProvider) {
			ValidateUtilities.CheckArgumentNull(packageContentProvider, "packageContentProvider");
			LogSaveStart();
			// The storage folder is created even when no package is changed.
			CreateDirectoryIfNotExists(StorageDirectoryPath);
			// Only changed packages are visited, and the list is copied first so that Packages can
			// change while saving.
			foreach (Package package in Packages.Where(item => item.IsChanged).ToList()) {
				SafeItemOperation(package, () => SavePackage(package, packageContentProvider));
			}
			// ApplyChanges runs even when some items failed; the failures show only in the
			// returned value.
			ApplyChanges();
			LogInfoOperationEnd();
			return !ItemErrors.Any();
		}

		#endregion

	}

	#endregion
}
