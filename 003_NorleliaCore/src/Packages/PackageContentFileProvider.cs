/*
 * Reads package content from a folder tree: each package lives in a folder under the storage
 * directory given by GetPackagePath, holding Schemas/<schema>, Assemblies/<name>,
 * SqlScripts/<name>, Data/<name> and Resources. Element paths are built from descriptor names, so
 * the in-memory Package decides which files are looked for. Single files come back as
 * MemoryStreams or byte arrays read whole, or null when the file is absent, and collection getters
 * return an empty dictionary when their folder is missing. Properties files are parsed with
 * Newtonsoft.Json.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;

	#region Class: PackageContentFileProvider

	/// <summary>
	/// Reads the content of packages kept in folders (the layout written by <see cref="PackageFileStorage"/>).
	/// </summary>
	public class PackageContentFileProvider : IPackageContentProvider
	{

		#region Constants: Private

		/// <summary>
		/// Folder and file name parts of the storage layout; changing one moves where every reader
		/// here looks.
		/// </summary>
		private const string SchemasDirectoryName = "Schemas";
		private const string AssembliesDirectoryName = "Assemblies";
		private const string SqlScriptsDirectoryName = "SqlScripts";
		private const string DataDirectoryName = "Data";
		private const string ResourcesDirectoryName = "Resources";
		private const string LocalizationDirectoryName = "Localization";
		private const string ResourceFilePrefix = "resource.";
		private const string ResourceFileExtension = ".xml";

		#endregion

		#region Fields: Private

		private readonly string _storageDirectoryPath;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Throws for a null or empty path through CheckArgumentNullOrEmpty; the folder itself is
		/// not checked here.
		/// </summary>
		public PackageContentFileProvider(string storageDirectoryPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(storageDirectoryPath, "storageDirectoryPath");
			_storageDirectoryPath = storageDirectoryPath;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Lets subclasses build paths under the same root.
		/// </summary>
		protected string StorageDirectoryPath {
			get {
				return _storageDirectoryPath;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Folder of the package in the storage.
		/// </summary>
		protected virtual string GetPackagePath(Package package) {
			// Every path helper goes through this, so an override relocates all package content at
			// once.
			return Path.Combine(_storageDirectoryPath, package.Name);
		}

		#endregion

		#region Methods: Private

		private static Stream OpenIfExists(string filePath) {
			// Reads the whole file into memory, so the returned stream holds no file handle.
			return File.Exists(filePath) ? new MemoryStream(File.ReadAllBytes(filePath)) : null;
		}

		private string GetSchemaPath(Package package, SchemaDescriptor schema) {
			return Path.Combine(GetPackagePath(package), SchemasDirectoryName, schema.Name);
		}

		private string GetSchemaDataPath(Package package, PackageSchemaDataDescriptor dataDescriptor) {
			return Path.Combine(GetPackagePath(package), DataDirectoryName, dataDescriptor.Name);
		}

		private string GetResourcesPath(Package package) {
			return Path.Combine(GetPackagePath(package), ResourcesDirectoryName);
		}

		/// <summary>
		/// Strips the extension, then the prefix: "data.en-US.json" with prefix "data." gives
		/// "data.en-US" and then "en-US".
		/// </summary>
		private static string GetCultureName(string fileName, string prefix) {
			string name = Path.GetFileNameWithoutExtension(fileName);
			return name.Substring(prefix.Length);
		}

		#endregion

		#region Methods: Public

		public Stream GetSchemaMetaData(Package package, SchemaDescriptor schema) {
			return OpenIfExists(Path.Combine(GetSchemaPath(package, schema), "metadata.json"));
		}

		/// <summary>
		/// Streams of the files of the schema folder other than its descriptor and properties,
		/// keyed by file name.
		/// </summary>
		public IDictionary<string, Stream> GetSchemaStreamValues(Package package, SchemaDescriptor schema) {
			var result = new Dictionary<string, Stream>();
			string schemaPath = GetSchemaPath(package, schema);
			if (!Directory.Exists(schemaPath)) {
				return result;
			}
			// Only files directly in the schema folder are read; subfolders are ignored, and keys
			// keep their extension, e.g. "metadata.json".
			foreach (string filePath in Directory.GetFiles(schemaPath)) {
				string fileName = Path.GetFileName(filePath);
				if (fileName == "descriptor.json" || fileName == "properties.json") {
					continue;
				}
				result[fileName] = OpenIfExists(filePath);
			}
			return result;
		}

		/// <summary>
		/// C# sources of the package schemas: schema name and source text.
		/// </summary>
		public IEnumerable<KeyValuePair<string, string>> GetSchemasSources(Package package) {
			var result = new List<KeyValuePair<string, string>>();
			foreach (SchemaDescriptor schema in package.Schemas) {
				// Only schemas listed in the package descriptor are considered; one without a
				// <schema>.cs file is left out.
				string filePath = Path.Combine(GetSchemaPath(package, schema), schema.Name + ".cs");
				if (File.Exists(filePath)) {
					result.Add(new KeyValuePair<string, string>(schema.Name, File.ReadAllText(filePath)));
				}
			}
			return result;
		}

		public Stream GetReferenceAssembly(Package package, AssemblyDescriptor schema) {
			// Each assembly has its own folder: Assemblies/<name>/<name>.dll.
			return OpenIfExists(Path.Combine(GetPackagePath(package), AssembliesDirectoryName, schema.Name,
				schema.Name + ".dll"));
		}

		public IDictionary<string, string> GetSchemaProperties(Package package, SchemaDescriptor schema) {
			var result = new Dictionary<string, string>();
			string filePath = Path.Combine(GetSchemaPath(package, schema), "properties.json");
			if (!File.Exists(filePath)) {
				return result;
			}
			// JObject.Parse throws on malformed JSON; a missing or non-object Properties member
			// leaves the result empty.
			JObject properties = JObject.Parse(File.ReadAllText(filePath))["Properties"] as JObject;
			if (properties != null) {
				foreach (JProperty property in properties.Properties()) {
					// Each value is converted with the JToken string cast, so a JSON null becomes
					// null.
					result[property.Name] = (string)property.Value;
				}
			}
			return result;
		}

		public Stream GetSqlScript(Package package, SqlScriptDescriptor sqlScript) {
			// Scripts follow the same per-element folder layout: SqlScripts/<name>/<name>.sql.
			return OpenIfExists(Path.Combine(GetPackagePath(package), SqlScriptsDirectoryName, sqlScript.Name,
				sqlScript.Name + ".sql"));
		}

		public Stream GetSchemaCs(Package package, SchemaDescriptor schema) {
			return OpenIfExists(Path.Combine(GetSchemaPath(package, schema), schema.Name + ".cs"));
		}

		public Stream GetSchemaJs(Package package, SchemaDescriptor schema) {
			return OpenIfExists(Path.Combine(GetSchemaPath(package, schema), schema.Name + ".js"));
		}

		public Stream GetSchemaLess(Package package, SchemaDescriptor schema) {
			return OpenIfExists(Path.Combine(GetSchemaPath(package, schema), schema.Name + ".less"));
		}

		public Stream GetPackageSchemaData(Package package, PackageSchemaDataDescriptor dataDescriptor) {
			// Data elements keep their records in data.json and their filter in filter.json beside
			// it.
			return OpenIfExists(Path.Combine(GetSchemaDataPath(package, dataDescriptor), "data.json"));
		}

		public Stream GetPackageSchemaDataFilter(Package package, PackageSchemaDataDescriptor dataDescriptor) {
			return OpenIfExists(Path.Combine(GetSchemaDataPath(package, dataDescriptor), "filter.json"));
		}

		public Dictionary<string, Stream> GetPackageSchemaDataLocalization(Package package,
				PackageSchemaDataDescriptor dataDescriptor) {
			var result = new Dictionary<string, Stream>();
			// Localizations live under Data/<name>/Localization, one file per culture.
			string localizationPath = Path.Combine(GetSchemaDataPath(package, dataDescriptor), LocalizationDirectoryName);
			if (!Directory.Exists(localizationPath)) {
				return result;
			}
			// Only files named data.<culture>.json match; "data.ru-RU.json" is stored under
			// "ru-RU".
			foreach (string filePath in Directory.GetFiles(localizationPath, "data.*.json")) {
				result[GetCultureName(filePath, "data.")] = OpenIfExists(filePath);
			}
			return result;
		}

		/// <summary>
		/// Schema resources: folder name under Resources, then culture and content.
		/// </summary>
		public IDictionary<string, IDictionary<string, byte[]>> GetPackageResources(Package package) {
			var result = new Dictionary<string, IDictionary<string, byte[]>>();
			string resourcesPath = GetResourcesPath(package);
			if (!Directory.Exists(resourcesPath)) {
				return result;
			}
			// One entry per subfolder of Resources, keyed by folder name; a subfolder without
			// resource.<culture>.xml files still gets an empty culture dictionary.
			foreach (string directoryPath in Directory.GetDirectories(resourcesPath)) {
				var cultures = new Dictionary<string, byte[]>();
				foreach (string filePath in Directory.GetFiles(directoryPath, ResourceFilePrefix + "*" + ResourceFileExtension)) {
					cultures[GetCultureName(filePath, ResourceFilePrefix)] = File.ReadAllBytes(filePath);
				}
				result[Path.GetFileName(directoryPath)] = cultures;
			}
			return result;
		}

		/// <summary>
		/// Core resources: manager name, then culture and content (files &lt;manager&gt;.&lt;culture&gt;.xml).
		/// </summary>
		public IDictionary<string, IDictionary<string, byte[]>> GetCoreResources(Package package) {
			var result = new Dictionary<string, IDictionary<string, byte[]>>();
			string resourcesPath = GetResourcesPath(package);
			if (!Directory.Exists(resourcesPath)) {
				return result;
			}
			// Only top-level .xml files of Resources are read, so the schema resource subfolders
			// are not mixed in here.
			foreach (string filePath in Directory.GetFiles(resourcesPath, "*" + ResourceFileExtension)) {
				string name = Path.GetFileNameWithoutExtension(filePath);
				// The last dot splits manager from culture: "A.B.en-US" gives manager "A.B" and
				// culture "en-US"; a name with no dot or only a leading one is skipped.
				int separatorIndex = name.LastIndexOf('.');
				if (separatorIndex <= 0) {
					continue;
				}
				string managerName = name.Substring(0, separatorIndex);
				IDictionary<string, byte[]> cultures;
				// Files of one manager are grouped in a single culture dictionary created the
				// first time that manager appears.
				if (!result.TryGetValue(managerName, out cultures)) {
					cultures = new Dictionary<string, byte[]>();
					result[managerName] = cultures;
				}
				cultures[name.Substring(separatorIndex + 1)] = File.ReadAllBytes(filePath);
			}
			return result;
		}

		public byte[] GetSchemaResource(Package package, string schemaName, string cultureName, string managerName) {
			string resourcesPath = GetResourcesPath(package);
			if (!Directory.Exists(resourcesPath)) {
				return null;
			}
			// Matches a folder named exactly after the schema or starting with the schema name and
			// a dot, so "Contact.Extra" matches "Contact" but "ContactAddress" does not; when
			// several match, the first in directory enumeration order wins.
			string directoryPath = Directory.GetDirectories(resourcesPath)
				.FirstOrDefault(path => {
					string name = Path.GetFileName(path);
					return name == schemaName || name.StartsWith(schemaName + ".", StringComparison.Ordinal);
				});
			if (directoryPath == null) {
				return null;
			}
			// Null when the matched folder has no file for the culture.
			string filePath = Path.Combine(directoryPath, ResourceFilePrefix + cultureName + ResourceFileExtension);
			return File.Exists(filePath) ? File.ReadAllBytes(filePath) : null;
		}

		public byte[] GetCoreResource(Package package, string managerName, string cultureName) {
			// No folder check is needed: File.Exists is false when Resources is missing, giving
			// null.
			string filePath = Path.Combine(GetResourcesPath(package), managerName + "." + cultureName + ResourceFileExtension);
			return File.Exists(filePath) ? File.ReadAllBytes(filePath) : null;
		}

		#endregion

	}

	#endregion
}
