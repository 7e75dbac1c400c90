/*
 * Stores schema files under root/package/Schemas/schema on disk: the descriptor, metadata, extra
 * properties and js, less and cs content. Content files can be read back. Writes go to
 * TargetFolderPath, which starts as the workspace package copy folder. StartTransaction points it
 * at a random subfolder; CommitTransaction copies that staging tree over the package copy folder
 * and deletes it; RollbackTransaction only deletes it. Old folders of renamed or moved schemas are
 * deleted in the current target and, while staging, also queued for deletion in the package copy
 * folder at commit.
 */
namespace Norlelia.Core.DesignMode
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.IO;
	using System.Text;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Packages;
	using Norlelia.IO;
	using Newtonsoft.Json;

	internal class FileSchemaContentProvider : ISchemaContentReader, ISchemaContentSaver, ISchemaChanger, ISchemaTransaction, IDisposable
	{
		#region Constants: Private

		private const string DescriptorName = "descriptor.json";
		private const string PropertiesFileName = "properties.json";
		private const string SchemaDescriptorPropertyName = "Descriptor";
		private const string SchemaPropertiesPropertyName = "Properties";
		private const string DescriptorUIdPropertyName = "UId";
		private const string DescriptorNamePropertyName = "Name";
		private const string DescriptorModifiedOnUtcPropertyName = "ModifiedOnUtc";
		private const string MetaDataFileName = "metadata.json";		
		private const string SchemaParentPropertyName = "Parent";
		private const string SchemaExtendParentPropertyName = "ExtendParent";		
		private const string SchemaDenyExtendingPropertyName = "DenyExtending";
		private const string SchemaIncludeDependenciesSourcePropertyName = "IncludeDependenciesSource";
		private const string SchemaManagerNamePropertyName = "ManagerName";
		private const string SchemaCaptionPropertyName = "Caption";
		private const string SchemaDescriptionPropertyName = "Description";
		private const string SchemasFolderName = "Schemas";

		#endregion

		#region Fields: Private

		private readonly AppConnection _appConnection;
		private IDirectory _directoryWrapper;
		private JsonDataWriterSettings _dataWriterSettings;
		private IFile _fileWrapper;
		private readonly List<string> _pendingOldDirectoryPaths = new List<string>();

		#endregion

		#region Constructors: Public

		/// <summary>
		/// With no app connection, reads and content saves use only the given folder, and Dispose
		/// leaves that folder in place.
		/// </summary>
		public FileSchemaContentProvider(string targetFolderPath) {
			TargetFolderPath = targetFolderPath;
		}

		public FileSchemaContentProvider(AppConnection appConnection, IDirectory directoryWrapper) {
			ValidateUtilities.CheckDependencyNull(appConnection, "appConnection");
			ValidateUtilities.CheckDependencyNull(directoryWrapper, "directoryWrapper");
			_appConnection = appConnection;
			// Starts outside a transaction, so writes go straight to the package copy folder.
			TargetFolderPath = PackageCopyPath;
			_directoryWrapper = directoryWrapper;
		}

		#endregion

		#region Properties: Private

		private UserConnection SystemUserConnection {
			get {
				return _appConnection.SystemUserConnection;
			}
		}
		
		/// <summary>
		/// Created on first use and shared by every JSON file written here, with indented output.
		/// </summary>
		private JsonDataWriterSettings DataWriterSettings {
			get {
				if (_dataWriterSettings == null) {
					_dataWriterSettings = new JsonDataWriterSettings();
					_dataWriterSettings.Formatting = Formatting.Indented;
				}
				return _dataWriterSettings;						
			}
		}
		
		/// <summary>
		/// Used only by the less-file existence check; the other file operations call System.IO
		/// directly.
		/// </summary>
		internal IFile FileWrapper {
			get {
				return _fileWrapper ?? (_fileWrapper = new Norlelia.Common.IO.FileWrapper());
			}
			set {
				_fileWrapper = value;
			}
		}

		#endregion

		#region Properties: Public

		public string PackageCopyPath {
			get {
				return _appConnection.Workspace.PackageCopyPath;
			}
		}

		public string TargetFolderPath { get; private set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// ModifiedOnUtc is the time of saving, not a value taken from the schema. Parent is
		/// written only when ParentId is non-empty and the parent row is found, and it carries just
		/// UId and Name. FileMode.Create overwrites any earlier descriptor.
		/// </summary>
		private void SaveDescriptor(SysSchema schema, string filepath) {
			var descriptor = new SchemaDescriptor(schema.UId, schema.Name) {
				ExtendParent = schema.ExtendParent,
				ManagerName = schema.ManagerName,
				Caption = schema.Caption,
				ModifiedOnUtc = DateTime.UtcNow,
				Description = schema.Description,
				IncludeDependenciesSource = schema.IncludeDependenciesSource
			};
			Guid parentId = schema.ParentId;
			if (parentId.IsNotEmpty()) {
				var parentSchema = new SysSchema(_appConnection.SystemUserConnection);
				if (parentSchema.FetchFromDB(parentId, true)) {
					descriptor.Parent = new SchemaDescriptor(parentSchema.UId, parentSchema.Name);
				}
			}
			using (var descriptorStream = new FileStream(filepath, FileMode.Create)) {
				using (var descriptorDataWriter = new JsonDataWriter(DataWriterSettings, descriptorStream)) {
					descriptorDataWriter.WriteStartObject(SchemaDescriptorPropertyName);
					Write(descriptorDataWriter, descriptor);
					descriptorDataWriter.WriteFinishObject();
				}
			}
		}
		
		/// <summary>
		/// Parts are joined with the platform separator. For example, root /copy, package Base and
		/// schema Contact give /copy/Base/Schemas/Contact.
		/// </summary>
		private string GetTargetPath(string packageName, string schemaName) {
			return Path.Combine(TargetFolderPath, packageName, SchemasFolderName, schemaName);
		}

		private string GetPackageName(Guid packageId) {
			Guid packageUId = WorkspaceUtilities.GetPackageUIdById(packageId, SystemUserConnection);
			return WorkspaceUtilities.GetPackageNameByUId(SystemUserConnection, packageUId);
		}
		
		/// <summary>
		/// Any existing folder is removed first, so the result is an empty directory.
		/// </summary>
		private void CreateDirectory(string directoryPath) {
			DeleteDirectory(directoryPath);
			Directory.CreateDirectory(directoryPath);
		}

		/// <summary>
		/// Unlike CreateDirectory, keeps an existing schema folder. Saving one file therefore
		/// leaves the schema's other files in place.
		/// </summary>
		private void CreateSchemaDirectory(string directoryPath) {
			if (Directory.Exists(directoryPath)) {
				return;
			}
			CreateDirectory(directoryPath);
		}

		/// <summary>
		/// Copies rather than moves. Every subfolder is recreated and every file is copied with
		/// overwrite, and paths are mapped by replacing the source path string with the target.
		/// Files already in the target that are absent from the source remain. The source is left
		/// for the caller to delete.
		/// </summary>
		private void MoveDirectory(string sourceDirectoryPath, string targetDirectoryPath) {
			if (!Directory.Exists(sourceDirectoryPath)) {
				throw new DirectoryNotFoundException(string.Format(
					new LocalizableString("Norlelia.Core", "DesignMode.Exception.DirectoryNotExists"),
					sourceDirectoryPath));
			}
			foreach (var dirPath in Directory.GetDirectories(sourceDirectoryPath, "*", SearchOption.AllDirectories)) {
				Directory.CreateDirectory(dirPath.Replace(sourceDirectoryPath, targetDirectoryPath));
			}
			foreach (string filePath in Directory.GetFiles(sourceDirectoryPath, "*.*", SearchOption.AllDirectories)) {
				var newFilePath = filePath.Replace(sourceDirectoryPath, targetDirectoryPath);
				File.Copy(filePath, newFilePath, overwrite: true);
			}
		}

		/// <summary>
		/// A missing folder is a no-op. Attributes are reset before the recursive delete.
		/// </summary>
		private void DeleteDirectory(string directoryPath) {
			if (!Directory.Exists(directoryPath)) {
				return;
			}
			FileUtilities.ResetAllAttributes(directoryPath);
			FileUtilities.DeleteDirectory(directoryPath, true);
		}

		private void WritePrimaryInfo(DataWriter writer, SchemaDescriptor schema) {
			writer.WriteValue(DescriptorUIdPropertyName, schema.UId, Guid.Empty);
			writer.WriteValue(DescriptorNamePropertyName, schema.Name, string.Empty);
		}

		private void Write(DataWriter writer, IDictionary<string, string> properties) {
			foreach (var pair in properties) {
				writer.WriteValue(pair.Key, pair.Value, string.Empty);
			}
		}
		
		/// <summary>
		/// Parent becomes a nested object holding only UId and Name. ManagerName, Caption and
		/// Description are left out entirely when null.
		/// </summary>
		private void Write(DataWriter writer, SchemaDescriptor schema) {
			WritePrimaryInfo(writer, schema);
			writer.WriteValue(DescriptorModifiedOnUtcPropertyName, schema.ModifiedOnUtc, DateTime.MinValue);
			if (schema.Parent != null) {
				writer.WriteStartObject(SchemaParentPropertyName);
				WritePrimaryInfo(writer, schema.Parent);
				writer.WriteFinishObject();
			}
			writer.WriteValue(SchemaExtendParentPropertyName, schema.ExtendParent, false);
			writer.WriteValue(SchemaDenyExtendingPropertyName, schema.DenyExtending, false);
			writer.WriteValue(SchemaIncludeDependenciesSourcePropertyName, schema.IncludeDependenciesSource, false);
			if (schema.ManagerName != null) {
				writer.WriteValue(SchemaManagerNamePropertyName, schema.ManagerName, string.Empty);
			}
			if (schema.Caption != null) {
				writer.WriteValue(SchemaCaptionPropertyName, schema.Caption, string.Empty);
			}
			if (schema.Description != null) {
				writer.WriteValue(SchemaDescriptionPropertyName, schema.Description, string.Empty);
			}
		}
		
		/// <summary>
		/// For schema Contact and ".js", opens .../Contact/Contact.js. The reader's underlying
		/// stream is returned open, and the caller must dispose it. A missing file gives null.
		/// </summary>
		private Stream GetFileContent(ItemDescriptor schema, string extension) {
			var packageName = schema.PackageName;
			var schemaTargetPath = GetTargetPath(packageName, schema.Name);
			var jsFileName = schema.Name + extension;
			var schemaPath = Path.Combine(schemaTargetPath, jsFileName);
			if (File.Exists(schemaPath)) {
				var fileReader = new StreamReader(schemaPath, Encoding.UTF8);
				return fileReader.BaseStream;
			}
			return null;
		}
		
		/// <summary>
		/// FileMode.Create truncates any existing file. A null or empty stream therefore leaves an
		/// empty file, not the old content.
		/// </summary>
		private void SaveSchemaContent(ItemDescriptor schema, Stream contentStream, string extention) {
			var packageName = schema.PackageName;
			var schemaName = schema.Name;
			var schemaTargetPath = GetTargetPath(packageName, schemaName);
			CreateSchemaDirectory(schemaTargetPath);
			var filePath = Path.Combine(schemaTargetPath, schemaName + extention);
			using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite)) {
				if (!StreamUtilities.IsNullOrEmpty(contentStream)) { 
					ServiceStack.Text.StreamExtensions.WriteTo(contentStream, fileStream);
				}
			}
		}
		
		/// <summary>
		/// Builds the folder the schema used before its pending change. A rename alone gives the
		/// old name in the current package. A move uses the old package, keeping the old name when
		/// the schema is also renamed and the current name otherwise.
		/// </summary>
		private string GetSchemaOldDirectoryPath(SysSchema schema, string packageName) {
			var schemaName = schema.GetTypedOldColumnValue<string>(DescriptorNamePropertyName);
			var schemaPackageName = packageName;
			if (schema.IsMoved) {
				Guid oldPackageId = schema.GetTypedOldColumnValue<Guid>("SysPackageId");
				schemaPackageName = GetPackageName(oldPackageId);
				if (!schema.IsRenamed) {
					schemaName = schema.GetTypedColumnValue<string>(DescriptorNamePropertyName);
				}
			}
			return GetTargetPath(schemaPackageName, schemaName);
		}

		/// <summary>
		/// Outside a transaction TargetFolderPath equals PackageCopyPath, so the deletion takes
		/// effect at once and nothing is queued. During a transaction the staging path is deleted
		/// now, and the same path mapped onto the package copy folder is queued for
		/// CommitTransaction.
		/// </summary>
		private void DeleteSchemaOldDirectory(SysSchema schema, string packageName) {
			var oldDirectoryPath = GetSchemaOldDirectoryPath(schema, packageName);
			if (_directoryWrapper.Exists(oldDirectoryPath)) {
				_directoryWrapper.Delete(oldDirectoryPath, true);
			}
			if (TargetFolderPath != PackageCopyPath) {
				_pendingOldDirectoryPaths.Add(oldDirectoryPath.Replace(TargetFolderPath, PackageCopyPath));
			}
		}

		private bool GetLessFileExists(ItemDescriptor schema) {
			var packageName = schema.PackageName;
			var schemaName = schema.Name;
			var schemaTargetPath = GetTargetPath(packageName, schemaName);
			var filePath = Path.Combine(schemaTargetPath, schemaName + ".less");
			return FileWrapper.Exists(filePath);
		}

		#endregion

		#region Methods: Public Static

		public static string GetMetaDataFileName() {
			return MetaDataFileName;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Dependencies are not kept in files: reading reports false and saving does nothing.
		/// </summary>
		public bool ReadDependencies(MetaItem item, ClientUnitSchemaDependencyCollection dependencies) {
			return false;
		}

		public void SaveDependencies(IManagerItem item, ClientUnitSchemaDependencyCollection dependencies) {
		}

		public void SaveJs(ItemDescriptor schema, Stream content) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schema.Name, "schema.Name");
			ValidateUtilities.CheckArgumentNullOrEmpty(schema.PackageName, "schema.PackageName");
			SaveSchemaContent(schema, content, ".js");
		}

		/// <summary>
		/// Empty content is written only to overwrite an existing .less file, so a schema without
		/// styles gets no such file.
		/// </summary>
		public void SaveLess(ItemDescriptor schema, Stream content) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schema.Name, "schema.Name");
			ValidateUtilities.CheckArgumentNullOrEmpty(schema.PackageName, "schema.PackageName");
			if (!StreamUtilities.IsNullOrEmpty(content) || GetLessFileExists(schema)) {
				SaveSchemaContent(schema, content, ".less");
			}
		}

		public void SaveCs(ItemDescriptor schema, Stream content) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schema.Name, "schema.Name");
			ValidateUtilities.CheckArgumentNullOrEmpty(schema.PackageName, "schema.PackageName");
			SaveSchemaContent(schema, content, ".cs");
		}

		/// <summary>
		/// Without a package name there is no folder to look in, so null is returned, as for a
		/// missing file.
		/// </summary>
		public Stream ReadJs(ItemDescriptor schema) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schema.Name, "schema.Name");
			if (schema.PackageName.IsNotNullOrEmpty()) {
				return GetFileContent(schema, ".js");
			}
			return null;
		}

		public Stream ReadLess(ItemDescriptor schema) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schema.Name, "schema.Name");
			if (schema.PackageName.IsNotNullOrEmpty()) {
				return GetFileContent(schema, ".less");
			}
			return null;
		}

		public Stream ReadCs(ItemDescriptor schema) {
			ValidateUtilities.CheckArgumentNullOrEmpty(schema.Name, "schema.Name");
			if (schema.PackageName.IsNotNullOrEmpty()) {
				return GetFileContent(schema, ".cs");
			}
			return null;
		}

		/// <summary>
		/// The old folder is removed before the target folder is ensured, so a rename or move
		/// leaves one folder. The descriptor is rewritten on every save.
		/// </summary>
		public void SaveItem(SysSchema schema) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			string packageName = GetPackageName(schema.SysPackageId);
			var schemaTargetPath = GetTargetPath(packageName, schema.Name);
			var schemaDescriptorPath = Path.Combine(schemaTargetPath, DescriptorName);
			if (schema.IsRenamed || schema.IsMoved) {
				DeleteSchemaOldDirectory(schema, packageName);
			}
			CreateSchemaDirectory(schemaTargetPath);
			SaveDescriptor(schema, schemaDescriptorPath);
		}

		/// <summary>
		/// Takes the package name from SysPackageName directly, whereas SaveItem looks it up from
		/// the package id.
		/// </summary>
		public void SaveMetaData(Stream metaData, SysSchema sysSchema) {
			ValidateUtilities.CheckArgumentNull(metaData, "metaData");
			ValidateUtilities.CheckArgumentNull(sysSchema, "sysSchema");
			var packageName = sysSchema.SysPackageName;
			var schemaTargetPath = GetTargetPath(packageName, sysSchema.Name);
			CreateSchemaDirectory(schemaTargetPath);
			var filePath = Path.Combine(schemaTargetPath, MetaDataFileName);
			using (var fileStream = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
				ServiceStack.Text.StreamExtensions.WriteTo(metaData, fileStream);
			}
		}


		/// <summary>
		/// With no extra properties nothing is written, and an existing properties.json is left as
		/// is. The sorted dictionary writes names in sorted order, and a duplicate name makes Add
		/// throw ArgumentException.
		/// </summary>
		public void SaveExtraProperties(ISchemaManagerItem item) {
			ValidateUtilities.CheckArgumentNull(item, "item");
			ExtraPropertyCollection extraProperties = item.ExtraProperties;
			if (extraProperties.Count == 0) {
				return;
			}
			string packageName = WorkspaceUtilities.GetPackageNameByUId(_appConnection.SystemUserConnection, item.PackageUId);
			var propertyDictionary = new SortedDictionary<string, string>();
			foreach (ExtraProperty extraProperty in extraProperties) {
				propertyDictionary.Add(extraProperty.Name, extraProperty.Value.ToString());
			}
			string schemaFolderPath = GetTargetPath(packageName, item.Name);
			CreateSchemaDirectory(schemaFolderPath);
			string filepath = Path.Combine(schemaFolderPath, PropertiesFileName);
			using (var propertyStream = new FileStream(filepath, FileMode.Create)) {
				using (var propertyDataWriter = new JsonDataWriter(DataWriterSettings, propertyStream)) {
					propertyDataWriter.WriteStartObject(SchemaPropertiesPropertyName);
					Write(propertyDataWriter, propertyDictionary);
					propertyDataWriter.WriteFinishObject();
				}
			}
		}

		/// <summary>
		/// Deletes the staging folder of a transaction left open; the package copy folder itself, and the
		/// folder given to the path constructor (no transaction there), are kept.
		/// </summary>
		public void Dispose() {
			// The package copy folder itself is never deleted here.
			if (_appConnection == null || TargetFolderPath == PackageCopyPath) {
				return;
			}
			DeleteDirectory(TargetFolderPath);
		}

		/// <summary>
		/// The random name keeps separate transactions in separate staging folders, which lie
		/// inside the package copy folder.
		/// </summary>
		public void StartTransaction() {
			string uid = Path.GetRandomFileName();
			TargetFolderPath = Path.Combine(PackageCopyPath, uid);
			CreateDirectory(TargetFolderPath);
		}

		/// <summary>
		/// Queued old folders are deleted before the copy, so content staged under the same path is
		/// not removed afterwards. Writes then go directly to the package copy folder again.
		/// </summary>
		public void CommitTransaction() {
			foreach (string oldDirectoryPath in _pendingOldDirectoryPaths) {
				if (_directoryWrapper.Exists(oldDirectoryPath)) {
					_directoryWrapper.Delete(oldDirectoryPath, true);
				}
			}
			_pendingOldDirectoryPaths.Clear();
			MoveDirectory(TargetFolderPath, PackageCopyPath);
			DeleteDirectory(TargetFolderPath);
			TargetFolderPath = PackageCopyPath;
		}

		/// <summary>
		/// Drops staged writes and queued deletions; nothing in the package copy folder is touched.
		/// </summary>
		public void RollbackTransaction() {
			_pendingOldDirectoryPaths.Clear();
			DeleteDirectory(TargetFolderPath);
			TargetFolderPath = PackageCopyPath;
		}

		#endregion
	}
}
