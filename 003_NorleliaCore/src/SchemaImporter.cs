/*
 * Turns one schema record into an indented JSON text and imports such a text back into a package
 * of the current workspace. Export writes the header fields, the stored JS and LESS or C# content,
 * the metadata, the localizable values and the properties. Import parses the same field names into
 * a SchemaDataDescriptor. It then picks a path by ExtendParent and by whether a matching SysSchema
 * record already exists, and every path ends in ImportSchema. ImportSchema saves the record, its
 * resources, localizable values and properties, and refreshes the schema manager. Only after that
 * is the JS, LESS or C# content written through a content saver.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Common.Culture;
	using Norlelia.Common.IO;
	using Norlelia.Common.Json;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Culture;
	using Norlelia.Core.DB;
	using Norlelia.Core.DesignMode;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Process;
	using Norlelia.IO;

	#region Class: SchemaImporter

	public class SchemaImporter
	{

		#region Fields: Private

		/// <summary>
		/// Static, so one wrapper is shared by every importer instance and by the static export
		/// path.
		/// </summary>
		private static IDirectory _directoryWrapper;

		#endregion

		#region Properties: Private

		/// <summary>
		/// Created on first access and then reused. It is passed to each DesignModeFactory built
		/// for reading or saving schema content.
		/// </summary>
		private static IDirectory DirectoryWrapper =>
			_directoryWrapper ?? (_directoryWrapper = IOFactory.Instance.GetDirectoryWrapper());

		/// <summary>
		/// Схема блокировщик.
		/// </summary>
		internal SchemaLocker SchemaLocker { get; set; }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Maps each application culture Id to its culture name, such as "en-US". A new provider is
		/// built on every call, so each lookup reads the culture list again.
		/// </summary>
		private static Dictionary<Guid, string> GetAllCultures(UserConnection userConnection) {
			var appCultureProvider = new AppCultureProvider(userConnection);
			return appCultureProvider.GetAllCultures().ToDictionary(
				appCultureInfo => appCultureInfo.Id,
				appCultureInfo => appCultureInfo.CultureInfo.Name
			);
		}

		/// <summary>
		/// Scans the whole culture map by value and returns Guid.Empty when no culture has the
		/// name. If several cultures share a name, the last one found in the map's order wins. For
		/// example, "xx-YY" unknown to the application gives Guid.Empty, which callers treat as
		/// "skip this culture".
		/// </summary>
		private static Guid GetCultureIdByName(string cultureName, UserConnection userConnection) {
			var result = Guid.Empty;
			var allCultures = GetAllCultures(userConnection);
			foreach (var pair in allCultures) {
				if (pair.Value == cultureName) {
					result = pair.Key;
				}
			}
			return result;
		}

		/// <summary>
		/// Expects the reader to sit on the Culture value of one LocalizableValues item. It then
		/// reads ResourceType, Key, Value and ImageData strictly in the order
		/// ExportSchemaLocalizableValues writes them, so reordering either side shifts every field.
		/// </summary>
		private static SysLocalizableValue CreateSysLocalizableValueFromDataReader(DataReader dataReader,
				Guid sysCultureId, UserConnection userConnection) {
			var localizableValue = new SysLocalizableValue(userConnection) {SysCultureId = sysCultureId};
			dataReader.Read();
			// A type name that does not parse leaves ResourceType at its default value instead of
			// failing the import.
			if (Enum.TryParse(dataReader.GetStringValue(), out LocalizableResourceType resourceType)) {
				localizableValue.ResourceType = resourceType;
			}
			dataReader.Read();
			localizableValue.Key = dataReader.GetStringValue();
			dataReader.Read();
			localizableValue.Value = dataReader.GetStringValue();
			dataReader.Read();
			// An empty ImageData string decodes to an empty byte array, so string resources get an
			// empty stream rather than null.
			var stream = new MemoryStream(Convert.FromBase64String(dataReader.GetStringValue()));
			localizableValue.ImageData = stream;
			// Moves past ImageData so that the caller's ReadOut closes the item object.
			dataReader.Read();
			return localizableValue;
		}

		/// <summary>
		/// Writes the "LocalizableValues" collection for one schema record and package, sorted by
		/// culture Id and then by key. Each item holds Culture (a name, not an Id), ResourceType,
		/// Key, Value and ImageData in that order, which is the order the import reader expects.
		/// </summary>
		private static void ExportSchemaLocalizableValues(Guid schemaId, Guid packageId, DataWriter writer,
				SystemUserConnection systemUserConnection) {
			var selectQuery = new Select(systemUserConnection)
				.Column("SysCultureId")
				.Column("ResourceType")
				.Column("Key")
				.Column("Value")
				.Column("ImageData")
				.From("SysLocalizableValue")
					.Where("SysSchemaId").IsEqual(Column.Parameter(schemaId))
					.And("SysPackageId").IsEqual(Column.Parameter(packageId))
				.OrderByAsc("SysCultureId")
				.OrderByAsc("Key") as Select;
			// The rows are loaded into entities so that typed access such as SysCultureId and
			// GetBytesValue can be used below.
			var sysLocalizableValues = new EntityCollection(systemUserConnection, "SysLocalizableValue",
				"SystemEntitySchemaManager");
			using (var dbExecutor = systemUserConnection.EnsureDBConnection()) {
				using (IDataReader reader = selectQuery.ExecuteReader(dbExecutor)) {
					sysLocalizableValues.Load(reader);
				}
			}
			// Cultures are written by name so that the text can be imported into a workspace where
			// the same culture has a different Id.
			var allCultures = GetAllCultures(systemUserConnection);
			writer.WriteStartCollection("LocalizableValues");
			foreach (SysLocalizableValue sysLocalizableValue in sysLocalizableValues) {
				// Values whose culture is not in the application's culture list are skipped
				// entirely, with no object written for them.
				if (allCultures.ContainsKey(sysLocalizableValue.SysCultureId)) {
					writer.WriteStartObject();
					string culture = allCultures[sysLocalizableValue.SysCultureId];
					writer.WriteValue("Culture", culture, string.Empty);
					// Written as the enum name, which the import side turns back with
					// Enum.TryParse.
					writer.WriteValue("ResourceType", sysLocalizableValue.ResourceType.ToString(), string.Empty);
					writer.WriteValue("Key", sysLocalizableValue.Key, string.Empty);
					writer.WriteValue("Value", sysLocalizableValue.Value, string.Empty);
					byte[] bytesValue = sysLocalizableValue.GetBytesValue("ImageData");
					// A missing or empty image is written as an empty string rather than being
					// omitted, so the field order stays fixed for the reader.
					string bytesString = bytesValue.IsNullOrEmpty() ? string.Empty : Convert.ToBase64String(bytesValue);
					writer.WriteValue("ImageData", bytesString, string.Empty);
					writer.WriteFinishObject();
				}
			}
			writer.WriteFinishCollection();
		}

		/// <summary>
		/// Writes the "Properties" collection as Name/Value objects sorted by name, keyed by the
		/// schema's own record Id. This differs from localizable values, which are keyed by the
		/// parent record for extending schemas.
		/// </summary>
		private static void ExportSchemaProperties(Guid schemaId, DataWriter writer,
				SystemUserConnection systemUserConnection) {
			var selectQuery = (Select)new Select(systemUserConnection)
				.Column("Name")
				.Column("Value")
				.From("SysSchemaProperty")
				.Where("SysSchemaId").IsEqual(new QueryParameter(schemaId))
				.OrderByAsc("Name");
			var sysSchemaProperties = new EntityCollection(systemUserConnection, "SysSchemaProperty",
				"SystemEntitySchemaManager");
			using (var dbExecutor = systemUserConnection.EnsureDBConnection()) {
				using (IDataReader reader = selectQuery.ExecuteReader(dbExecutor)) {
					sysSchemaProperties.Load(reader);
				}
			}
			writer.WriteStartCollection("Properties");
			foreach (SysSchemaProperty sysSchemaProperty in sysSchemaProperties) {
				writer.WriteStartObject();
				writer.WriteValue("Name", sysSchemaProperty.Name, string.Empty);
				writer.WriteValue("Value", sysSchemaProperty.Value, string.Empty);
				writer.WriteFinishObject();
			}
			writer.WriteFinishCollection();
		}

		/// <summary>
		/// Parses the JSON from ExportSchema into a descriptor. Record columns go onto the new
		/// SysSchema, and version, parent, metadata, content, resources, localizable values and
		/// properties go onto the descriptor. A property name not listed in the switch is skipped.
		/// Missing strings stay empty, and a missing ParentUId stays Guid.Empty.
		/// </summary>
		private static SchemaDataDescriptor GetSchemaDataDescriptor(string schemaData, UserConnection userConnection) {
			// Undoes the export step that puts a line break before every \n escape. For example,
			// the text a, line break, \nb becomes a\nb again before the JSON is read.
			schemaData = schemaData.Replace(Environment.NewLine + "\\n", "\\n");
			var schemaDataDescriptor = new SchemaDataDescriptor {
				SysSchema = new SysSchema(userConnection),
				Version = string.Empty,
				ParentUId = Guid.Empty,
				SchemaMetaData = string.Empty
			};
			SysSchema sysSchema = schemaDataDescriptor.SysSchema;
			using (StringReader stringReader = new StringReader(schemaData))
			using (JsonDataReader reader = new JsonDataReader(stringReader)) {
				reader.Read();
				// The loop runs over top-level properties and stops when the reader reports no
				// current name, which is taken as the end of the object.
				while (!string.IsNullOrEmpty(reader.CurrentName)) {
					string propName = reader.CurrentName;
					switch (propName) {
						case "Version":
							schemaDataDescriptor.Version = reader.GetStringValue();
							break;
						case "Js":
							schemaDataDescriptor.JsContent = reader.GetStringValue();
							break;
						case "Less":
							schemaDataDescriptor.LessContent = reader.GetStringValue();
							break;
						case "SourceCode":
							schemaDataDescriptor.CsharpContent = reader.GetStringValue();
							break;
						// "Id" and "UId" both fill the UId, so older texts that carry Id still map
						// to the schema's UId.
						case "Id":
						case "UId":
							sysSchema.UId = reader.GetGuidValue();
							break;
						case "ManagerName":
							sysSchema.ManagerName = reader.GetStringValue();
							break;
						case "Name":
							sysSchema.Name = reader.GetStringValue();
							break;
						case "Caption":
							sysSchema.Caption = reader.GetStringValue();
							break;
						case "ParentUId":
							schemaDataDescriptor.ParentUId = reader.GetGuidValue();
							break;
						case "ExtendParent":
							sysSchema.ExtendParent = reader.GetBoolValue();
							break;
						case "DenyExtending":
							sysSchema.DenyExtending = reader.GetBoolValue();
							break;
						case "IncludeDependenciesSource":
							sysSchema.IncludeDependenciesSource = reader.GetBoolValue();
							break;
						case "Description":
							sysSchema.Description = reader.GetStringValue();
							break;
						case "MetaData":
							schemaDataDescriptor.SchemaMetaData = reader.GetStringValue();
							break;
						// Each resource item is a pair of values read by position: first the
						// culture name, then the resource content. Dictionary.Add throws on a
						// repeated culture name, so duplicates fail the parse.
						case "Resources":
							reader.ReadInto();
							while (reader.ReadNextCollectionItem()) {
								reader.ReadInto();
								string resourceName = reader.GetStringValue();
								reader.Read();
								string resourceValue = reader.GetStringValue();
								// Resource content is kept as text here and is deserialized per
								// culture only during import.
								schemaDataDescriptor.Resources.Add(resourceName, resourceValue);
								reader.Read();
								reader.ReadOut();
							}
							reader.ReadOut();
							break;
						case "LocalizableValues":
							reader.ReadInto();
							// An item whose culture is unknown in the target workspace is skipped:
							// it is closed without its fields being read.
							while (reader.ReadNextCollectionItem()) {
								reader.ReadInto();
								string cultureName = reader.GetStringValue();
								// Looked up once per item, and each lookup reads the full culture
								// list again.
								var cultureId = GetCultureIdByName(cultureName, userConnection);
								if (!cultureId.IsEmpty()) {
									var sysLocalizableValue = CreateSysLocalizableValueFromDataReader(reader, cultureId, userConnection);
									schemaDataDescriptor.LocalizableValues.Add(sysLocalizableValue);
								}
								reader.ReadOut();
							}
							reader.ReadOut();
							break;
						case "Properties":
							reader.ReadInto();
							// Read by position like Resources, so each item must hold Name first
							// and then Value. A repeated name throws from Dictionary.Add.
							while (reader.ReadNextCollectionItem()) {
								reader.ReadInto();
								string propertyName = reader.GetStringValue();
								reader.Read();
								string propertyValue = reader.GetStringValue();
								schemaDataDescriptor.Properties.Add(propertyName, propertyValue);
								reader.Read();
								reader.ReadOut();
							}
							reader.ReadOut();
							break;
					}
					// Advances to the next top-level property, including after unrecognised names.
					reader.Read();
				}
			}
			return schemaDataDescriptor;
		}

		/// <summary>
		/// Finds the non-extending record with this UId in any package of the given workspace.
		/// Callers treat Guid.Empty as "not found", which sends the import down the new-schema
		/// path.
		/// </summary>
		private static Guid GetSysSchemaRecordId(Guid schemaUId, Guid workspaceId, SystemUserConnection systemUserConnection) {
			var id = new Select(systemUserConnection)
				.Column("SysSchema", "Id")
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysPackage", "Id").IsEqual("SysSchema", "SysPackageId")
					.Where("SysSchema", "UId").IsEqual(Column.Parameter(schemaUId))
					.And("SysSchema", "ExtendParent").IsEqual(Column.Parameter(false))
					.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(workspaceId)) as Select;
			// Queries on the shared system connection run under a lock on that connection object,
			// as in the other lookups in this class.
			lock (systemUserConnection) {
				return id.ExecuteScalar<Guid>();
			}
		}

		/// <summary>
		/// Resources are keyed by culture name. For each culture known to the workspace, the
		/// existing rows for that schema, package and culture are deleted and the deserialized
		/// values are inserted. Cultures not in the workspace are skipped and their rows are left
		/// untouched.
		/// </summary>
		private static void ImportSchemaResourcesToLocalizableValues(Guid schemaId, Guid packageId,
				Dictionary<string, string> resources, SystemUserConnection systemUserConnection) {
			foreach (KeyValuePair<string, string> cultureNameResourceWrapper in resources) {
				string cultureName = cultureNameResourceWrapper.Key;
				var cultureId = GetCultureIdByName(cultureName, systemUserConnection);
				if (!cultureId.IsEmpty()) {
					// Deleting first means keys missing from the new resource text are removed for
					// that culture, not just overwritten.
					DeleteResourceValues(schemaId, packageId, cultureId, systemUserConnection);
					using (Stream resourceStream = cultureNameResourceWrapper.Value.ToStream(Encoding.UTF8)) {
						var deserializer = new PackageResourceXmlSerializer(systemUserConnection);
						var sysLocalizableValues = deserializer.Deserialize(resourceStream, cultureName);
						foreach (var localizableValue in sysLocalizableValues) {
							InsertResourceValue(localizableValue, schemaId, packageId, cultureId, systemUserConnection);
							// A "Caption" key also writes the localized caption onto the SysSchema
							// record for that value's culture.
							if ((localizableValue.Key == "Caption") && schemaId.IsNotEmpty()) {
								SaveSysSchemaCaptionLocalization(schemaId, localizableValue.Value, localizableValue.SysCultureId,
									systemUserConnection);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Removes every localizable value of one schema, package and culture. Other cultures of
		/// the same schema are not affected.
		/// </summary>
		private static void DeleteResourceValues(Guid schemaId, Guid packageId, Guid cultureId,
				SystemUserConnection userConnection) {
			var deleteSysLocalizableValueQuery = new Delete(userConnection)
				.From("SysLocalizableValue")
					.Where("SysLocalizableValue", "SysSchemaId").IsEqual(Column.Parameter(schemaId))
					.And("SysLocalizableValue", "SysPackageId").IsEqual(Column.Parameter(packageId))
					.And("SysLocalizableValue", "SysCultureId").IsEqual(Column.Parameter(cultureId)) as Delete;
			deleteSysLocalizableValueQuery.Execute();
		}

		/// <summary>
		/// Writes one row directly with an Insert query, bypassing entity save logic.
		/// </summary>
		private static void InsertResourceValue(SysLocalizableValue localizableValue, Guid schemaId, Guid packageId,
				Guid cultureId, SystemUserConnection userConnection) {
			var key = localizableValue.Key;
			var resourceType = localizableValue.ResourceType;
			var insertSysLocalizableValueQuery = new Insert(userConnection)
				.Into("SysLocalizableValue")
				.Set("Key", new QueryParameter("Key", key))
				.Set("SysSchemaId", new QueryParameter("SysSchemaId", schemaId))
				.Set("SysPackageId", new QueryParameter("SysPackageId", packageId))
				.Set("SysCultureId", new QueryParameter("SysCultureId", cultureId))
				.Set("ResourceType", new QueryParameter("ResourceType", resourceType));
			// Only String resources store Value. Every other resource type stores ImageData and
			// leaves Value unset.
			if (resourceType == LocalizableResourceType.String) {
				insertSysLocalizableValueQuery.Set("Value", new QueryParameter("Value", localizableValue.Value));
			} else {
				insertSysLocalizableValueQuery.Set("ImageData", new QueryParameter("ImageData", localizableValue.ImageData));
			}
			insertSysLocalizableValueQuery.Execute();
		}

		/// <summary>
		/// Loads only the primary column, sets the localization culture so the Caption write
		/// targets that culture, and saves.
		/// </summary>
		private static void SaveSysSchemaCaptionLocalization(Guid sysSchemaId, string caption, Guid sysCultureId,
				UserConnection userConnection) {
			var sysSchema = new SysSchema(userConnection);
			sysSchema.FetchPrimaryColumnFromDB(sysSchemaId);
			sysSchema.LocalizationCultureId = sysCultureId;
			sysSchema.SetColumnValue("Caption", caption);
			sysSchema.Save(true, true);
		}

		/// <summary>
		/// Unlike the resource path, this replaces values for all cultures of the schema and
		/// package at once.
		/// </summary>
		private static void ImportSchemaLocalizableValues(Guid schemaId, Guid packageId,
				List<SysLocalizableValue> localizableValues, UserConnection userConnection) {
			// An empty list leaves the stored values as they are, so a text without
			// LocalizableValues does not wipe existing translations.
			if (!localizableValues.Any()) {
				return;
			}
			// Deletes every value of this schema and package in every culture before saving the
			// imported ones.
			var deleteSysLocalizableValueQuery = (Delete)new Delete(userConnection)
				.From("SysLocalizableValue")
					.Where("SysSchemaId").IsEqual(Column.Parameter(schemaId))
					.And("SysPackageId").IsEqual(Column.Parameter(packageId));
			deleteSysLocalizableValueQuery.Execute();
			foreach (var sysLocalizableValue in localizableValues) {
				sysLocalizableValue.SysSchemaId = schemaId;
				sysLocalizableValue.SysPackageId = packageId;
				bool isSaved = sysLocalizableValue.Save(true, true);
				// The caption is copied onto the schema record only when the value row actually
				// saved.
				if (((sysLocalizableValue.Key == "Caption") && schemaId.IsNotEmpty()) && isSaved) {
					SaveSysSchemaCaptionLocalization(schemaId, sysLocalizableValue.Value, sysLocalizableValue.SysCultureId,
						userConnection);
				}
			}
		}

		/// <summary>
		/// Upserts each property by the pair of schema and name. Properties in the database but
		/// absent from the import are kept.
		/// </summary>
		private static void ImportSchemaProperties(Guid schemaId, Dictionary<string, string> properties,
				SystemUserConnection systemUserConnection) {
			foreach (string name in properties.Keys) {
				var primaryColumnValues = new Dictionary<string, object>{{"SysSchema", schemaId}, {"Name", name}};
				var sysSchemaProperty = new SysSchemaProperty(systemUserConnection);
				// When no row exists, a new entity is filled with its key columns. Otherwise the
				// fetched row is updated in place.
				if (!sysSchemaProperty.FetchFromDB(primaryColumnValues, true)) {
					sysSchemaProperty.SysSchemaId = schemaId;
					sysSchemaProperty.Name = name;
				}
				sysSchemaProperty.Value = properties[name];
				sysSchemaProperty.Save(true, true);
			}
		}

		/// <summary>
		/// Saves a process schema through its own manager instead of the generic metadata save.
		/// </summary>
		private static void SaveProcessSchema(ISchemaManagerItem<ProcessSchema> schemaItem, SysSchema sysSchema,
				ProcessSchemaManager processSchemaManager, UserConnection userConnection) {
			var processSchema = schemaItem.Instance;
			// A record without a loaded ParentId gets the manager's default schema UId as parent,
			// so the process schema always has a parent.
			if (!sysSchema.IsColumnValueLoaded("ParentId")) {
				processSchema.ParentSchemaUId = processSchemaManager.GetDefSchemaUId();
			}
			schemaItem.Id = sysSchema.Id;
			processSchema.ActualizeFormatData();
			processSchemaManager.SaveSchema(schemaItem, userConnection, true, false);
		}

		/// <summary>
		/// Removes all stored source rows of the schema. ImportSchema computes the new sources
		/// before calling this, then saves them.
		/// </summary>
		private static void ClearSchemaSources(Guid schemaId, SystemUserConnection systemUserConnection) {
			var schemaSourcesDeleteQuery = new Delete(systemUserConnection).From("SysSchemaSource")
				.Where("SysSchemaId").IsEqual(Column.Parameter(schemaId)) as Delete;
			schemaSourcesDeleteQuery.Execute();
		}

		/// <summary>
		/// Dispatches to the typed SaveSchema of the known manager kinds, checked in this order.
		/// Any other manager, including the process manager, is not saved here.
		/// </summary>
		private static void SaveSchema(ISchemaManager manager, Guid itemUId, UserConnection userConnection) {
			if (manager is ClientUnitSchemaManager clientUnitSchemaManager) {
				clientUnitSchemaManager.SaveSchema(itemUId, true, userConnection, true, false);
				return;
			}
			if (manager is SourceCodeSchemaManager sourceCodeSchemaManager) {
				sourceCodeSchemaManager.SaveSchema(itemUId, true, userConnection, true, false);
				return;
			}
			if (manager is EntitySchemaManager entitySchemaManager) {
				entitySchemaManager.SaveSchema(itemUId, true, userConnection, true, false);
				return;
			}
		}

		/// <summary>
		/// Loads the design item for the schema, gives it the database record Id, and stores its
		/// Id, package UId and instance in the user's session data.
		/// </summary>
		private static void RemoveSchemaFromSessionData(SysSchema sysSchema, ISchemaManager manager,
				UserConnection userConnection) {
			var item = manager.DesignItem(userConnection, sysSchema.UId);
			item.Id = sysSchema.Id;
			manager.SaveDesignedItemIdInSessionData(userConnection, item.UId, item.Id);
			manager.SaveDesignedItemPackageUIdInSessionData(userConnection, item.UId, item.PackageUId);
			manager.SaveDesignedItemInSessionData(userConnection, (MetaSchema)item.Instance, item.UId);
		}

		/// <summary>
		/// Checks the parent of an extending schema. The parent must exist as a non-extending
		/// record in the current workspace, and it must sit in a different package from the
		/// extending schema. Either failure throws an ImportException.
		/// </summary>
		private static void CheckExtendableSchema(Guid extendableSchemaUId, SysSchema extendingSchema,
				UserConnection userConnection) {
			var systemUserConnection = (SystemUserConnection)userConnection.AppConnection.SystemUserConnection;
			var showExtendableSchemaPackageIdQuery = new Select(systemUserConnection)
				.Column("SysSchema", "SysPackageId")
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysSchema", "SysPackageId").IsEqual("SysPackage", "Id")
					.Where("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(userConnection.Workspace.Id))
					.And("SysSchema", "UId").IsEqual(Column.Parameter(extendableSchemaUId))
					.And("SysSchema", "ExtendParent").IsEqual(Column.Parameter(false)) as Select;
			Guid extendableSchemaPackageId;
			lock (systemUserConnection) {
				extendableSchemaPackageId = showExtendableSchemaPackageIdQuery.ExecuteScalar<Guid>();
			}
			// Guid.Empty from the query means no matching parent record in this workspace.
			if (extendableSchemaPackageId.IsEmpty()) {
				throw new ImportException(string.Format(
					new LocalizableString("Norlelia.Core", "SchemaImporter.Error.ExtendableSchemaNotFoundMessage"),
					extendingSchema.Name));
			}
			// An extending schema cannot live in the same package as the schema it extends.
			if (extendableSchemaPackageId == extendingSchema.SysPackageId) {
				throw new ImportException(string.Format(
					new LocalizableString("Norlelia.Core", "SchemaImporter.Error.PackageContainsBaseExtendableSchemaMessage"),
					extendingSchema.Name, extendingSchema.SysPackageName));
			}
		}

		/// <summary>
		/// Writes one content property per requested type, in the order given, all read through one
		/// content reader.
		/// </summary>
		private static void InnerWriteContentFromReader(SystemUserConnection systemUserConnection, SysSchema sysSchema,
				JsonDataWriter writer, params SchemaContentType[] types) {
			var designModeFactory = new DesignModeFactory(systemUserConnection.AppConnection, DirectoryWrapper);
			var reader = designModeFactory.GetSchemaContentReader();
			var itemDescriptor = ItemDescriptor.GetFromSysSchema(sysSchema, systemUserConnection);
			foreach (var type in types) {
				WriteContentFromReader(itemDescriptor, reader, writer, type);
			}
		}

		/// <summary>
		/// Finds an existing extending record in the given package whose parent has the given UId.
		/// Each package therefore holds at most one extension of a parent that this lookup can
		/// match.
		/// </summary>
		private static Guid GetExtendingSysSchemaRecordId(Guid parentUId, Guid sysPackageId,
				SystemUserConnection systemUserConnection) {
			var id = new Select(systemUserConnection)
				.Column("SysSchema", "Id")
				.From("SysSchema").As("SysSchema")
				.InnerJoin("SysSchema").As("Parent").On("SysSchema", "ParentId").IsEqual("Parent", "Id")
					.Where("Parent", "UId").IsEqual(Column.Parameter(parentUId))
					.And("SysSchema", "ExtendParent").IsEqual(Column.Parameter(true))
					.And("SysSchema", "SysPackageId").IsEqual(Column.Parameter(sysPackageId)) as Select;
			lock (systemUserConnection) {
				return id.ExecuteScalar<Guid>();
			}
		}

		/// <summary>
		/// Writes the imported file content for the schema. Only ClientUnitSchemaManager (JS and
		/// LESS) and SourceCodeSchemaManager (C#) have content, and other managers write nothing.
		/// </summary>
		private static void SaveSchemaContent(SchemaDataDescriptor schemaDescriptor, SysSchema sysSchema,
				UserConnection userConnection) {
			var designModeFactory = new DesignModeFactory(userConnection.AppConnection, DirectoryWrapper);
			var contentSaver = designModeFactory.GetSchemaContentSaver();
			var itemDescriptor = ItemDescriptor.GetFromSysSchema(sysSchema, userConnection);
			if (sysSchema.ManagerName == "ClientUnitSchemaManager") {
				using (var jsStream = schemaDescriptor.JsContent.ToStream()) {
					contentSaver.SaveJs(itemDescriptor, jsStream);
				}
				using (var lessStream = schemaDescriptor.LessContent.ToStream()) {
					contentSaver.SaveLess(itemDescriptor, lessStream);
				}
			}
			if (sysSchema.ManagerName == "SourceCodeSchemaManager") {
				using (var csharpStream = schemaDescriptor.CsharpContent.ToStream()) {
					contentSaver.SaveCs(itemDescriptor, csharpStream);
				}
			}
		}

		/// <summary>
		/// The property name is the enum name: "Less", "Js" or "SourceCode". These match the case
		/// labels in GetSchemaDataDescriptor, so renaming an enum member breaks round-trips.
		/// </summary>
		private static void WriteContentFromReader(ItemDescriptor itemDescriptor, ISchemaContentReader reader,
				JsonDataWriter writer, SchemaContentType contentType) {
			Stream schemaContentStream = null;
			switch (contentType) {
				case SchemaContentType.Less:
					schemaContentStream = reader.ReadLess(itemDescriptor);
					break;
				case SchemaContentType.Js:
					schemaContentStream = reader.ReadJs(itemDescriptor);
					break;
				case SchemaContentType.SourceCode:
					schemaContentStream = reader.ReadCs(itemDescriptor);
					break;
			}
			// A missing content stream is written as an empty string, so the property is always
			// present.
			string schemaContent = schemaContentStream != null ? schemaContentStream.GetContent() : string.Empty;
			writer.WriteValue(contentType.ToString(), schemaContent, string.Empty);
		}

		/// <summary>
		/// Locks the schema as a package element and turns a failed lock into an ImportException
		/// carrying the locker's message.
		/// </summary>
		private void TryLockSchema(string packageName, SysSchema schema, UserConnection userConnection) {
			// Uses the injected locker when set. Otherwise a new one is created for this call.
			var packageSchemaElementLocker = SchemaLocker ?? new SchemaLocker(userConnection);
			string message;
			var elementInfo = new PackageElementInfo{
				ElementName = schema.Name,
				PackageName = packageName
			};
			if (!packageSchemaElementLocker.TryLockElement(elementInfo, out message)) {
				throw new ImportException(message);
			}
		}

		/// <summary>
		/// Shared end of every import path. It checks the package, resolves the parent, locks and
		/// saves the record, registers it with the manager, then imports resources, localizable
		/// values and properties. After that it saves metadata, rebuilds sources, refreshes the
		/// manager and session data, and saves the schema. The result is the localized success
		/// message.
		/// </summary>
		private string ImportSchema(SysSchema sysSchema, string packageName, Guid parentUId,
				Dictionary<string, string> resources, List<SysLocalizableValue> localizableValues,
				Dictionary<string, string> properties, UserConnection userConnection) {
			var schemaManager = userConnection.GetSchemaManager(sysSchema.ManagerName);
			// Schemas cannot be imported into a package marked foreign in this workspace.
			if (WorkspaceUtilities.GetIsPackageForeignById(userConnection, sysSchema.SysPackageId)) {
				throw new ImportException(
						string.Format(new LocalizableString("Norlelia.Core", "SchemaManager.Exception.IsForeign"),
							sysSchema.SysPackageName));
			}
			const string processSchemaManagerName = "ProcessSchemaManager";
			bool isProcessSchema = sysSchema.ManagerName == processSchemaManagerName;
			// Process schemas resolve the parent through the manager's items. An unknown parent
			// clears parentUId, so the schema is registered without one. Other managers take the
			// parent Id from GetItemIdByUId directly.
			if (parentUId.IsNotEmpty()) {
				if (isProcessSchema) {
					var parentSchema = schemaManager.FindItemByUId(parentUId);
					if (parentSchema != null) {
						sysSchema.ParentId = parentSchema.Id;
					} else {
						parentUId = Guid.Empty;
					}
				} else {
					sysSchema.ParentId = schemaManager.GetItemIdByUId(parentUId);
				}
			}
			// Only a record that already has an Id, meaning an existing schema, is locked before
			// saving.
			if (sysSchema.GetIsColumnValueLoaded("Id") && sysSchema.Id.IsNotEmpty()) {
				TryLockSchema(packageName, sysSchema, userConnection);
			}
			if (!sysSchema.Save(true, true)) {
				throw new ImportException(
						new LocalizableString("Norlelia.Core", "SchemaImporter.Result.SchemaNotImportedMessage"));
			}
			// Only non-extending schemas are added to the manager, and only when the manager does
			// not already know the UId. The new item takes the saved record's Id.
			if (!sysSchema.GetIsColumnValueLoaded("ExtendParent") || !sysSchema.ExtendParent) {
				if (schemaManager.FindItemByUId(sysSchema.UId) == null) {
					schemaManager.AddSchema(sysSchema.UId, sysSchema.Name, sysSchema.Caption, sysSchema.Description, parentUId).Id =
						sysSchema.Id;
				}
			}
			// Localizable values of an extending schema are stored against the parent record in
			// this package. Export uses the same rule, so the two sides match.
			var recordId = sysSchema.ExtendParent ? sysSchema.ParentId : sysSchema.Id;
			var systemUserConnection = (SystemUserConnection)userConnection.AppConnection.SystemUserConnection;
			ImportSchemaResourcesToLocalizableValues(recordId, sysSchema.SysPackageId, resources, systemUserConnection);
			ImportSchemaLocalizableValues(recordId, sysSchema.SysPackageId, localizableValues, userConnection);
			ImportSchemaProperties(sysSchema.Id, properties, systemUserConnection);
			SetSchemaPropertiesInMetaData(sysSchema, schemaManager, userConnection);
			string message;
			// Sources are gathered before the old rows are cleared and then saved again. Reversing
			// the clear and the gather would change what GetSchemaSources can see.
			var itemSchemas = schemaManager.GetSchemaSources(sysSchema.UId, sysSchema.Id, userConnection, out message);
			ClearSchemaSources(sysSchema.Id, systemUserConnection);
			schemaManager.SaveSchemaSources(itemSchemas);
			schemaManager.RefreshItems();
			RemoveSchemaFromSessionData(sysSchema, schemaManager, userConnection);
			// Runs last, after metadata, sources and session data are in place.
			SaveSchema(schemaManager, sysSchema.UId, userConnection);
			return string.Format(
				new LocalizableString("Norlelia.Core", "SchemaImporter.Result.SchemaSuccessfullyImportedInPackageMessage"),
				sysSchema.Name, packageName);
		}

		private string ImportNewSchema(SysSchema sysSchema, string packageName, Guid parentUId,
				Dictionary<string, string> resources, List<SysLocalizableValue> localizableValues,
				Dictionary<string, string> properties, UserConnection userConnection) {
			return ImportSchema(sysSchema, packageName, parentUId, resources, localizableValues, properties, userConnection);
		}

		/// <summary>
		/// Merges the imported record into the existing one. Every loaded column of the imported
		/// record overwrites the stored value, then the record's Id and package are restored. The
		/// existing package name is used for the lock and for the result message.
		/// </summary>
		private string ImportExistingSchema(SysSchema sysSchema, Guid existingSysSchemaRecordId, Guid parentUId,
				Dictionary<string, string> resources, List<SysLocalizableValue> localizableValues,
				Dictionary<string, string> properties, UserConnection userConnection) {
			var systemUserConnection = (SystemUserConnection)userConnection.AppConnection.SystemUserConnection;
			var existingSysSchema = new SysSchema(systemUserConnection);
			existingSysSchema.FetchFromDB(existingSysSchemaRecordId, true);
			var packageId = existingSysSchema.SysPackageId;
			var packageName = existingSysSchema.SysPackageName;
			foreach (var colValue in sysSchema.ColumnValues) {
				if (colValue.IsLoaded) {
					existingSysSchema.SetColumnValue(colValue.Name, colValue.Value);
				}
			}
			// The imported record carries the target package Id as a loaded column, so without
			// this restore the copy loop would move the existing schema to another package.
			existingSysSchema.Id = existingSysSchemaRecordId;
			existingSysSchema.SysPackageId = packageId;
			// MetaData is set explicitly as bytes from the imported record after the column copy.
			existingSysSchema.SetBytesValue("MetaData", sysSchema.GetBytesValue("MetaData"));
			return ImportSchema(existingSysSchema, packageName, parentUId, resources, localizableValues, properties,
				userConnection);
		}

		/// <summary>
		/// Non-extending schemas are matched by UId across the whole workspace, so an existing one
		/// is updated in whatever package it already lives in.
		/// </summary>
		private string ImportNotExtendingSchema(SysSchema sysSchema, string packageName, Guid parentUId,
				Dictionary<string, string> resources, List<SysLocalizableValue> localizableValues,
				Dictionary<string, string> properties, UserConnection userConnection) {
			var workspaceId = userConnection.Workspace.Id;
			var systemUserConnection = (SystemUserConnection)userConnection.AppConnection.SystemUserConnection;
			var existingSysSchemaRecordId = GetSysSchemaRecordId(sysSchema.UId, workspaceId, systemUserConnection);
			if (existingSysSchemaRecordId.IsEmpty()) {
				return ImportNewSchema(sysSchema, packageName, parentUId, resources, localizableValues, properties,
					userConnection);
			}
			return ImportExistingSchema(sysSchema, existingSysSchemaRecordId, parentUId, resources, localizableValues,
				properties, userConnection);
		}

		/// <summary>
		/// Extending schemas are first checked against their parent. They are then matched by
		/// parent UId within their own package only.
		/// </summary>
		private string ImportExtendingSchema(SysSchema sysSchema, string packageName, Guid parentUId,
				Dictionary<string, string> resources, List<SysLocalizableValue> localizableValues,
				Dictionary<string, string> properties, UserConnection userConnection) {
			CheckExtendableSchema(parentUId, sysSchema, userConnection);
			var systemUserConnection = (SystemUserConnection)userConnection.AppConnection.SystemUserConnection;
			var existingSysSchemaRecordId = GetExtendingSysSchemaRecordId(parentUId, sysSchema.SysPackageId,
				systemUserConnection);
			if (existingSysSchemaRecordId.IsEmpty()) {
				return ImportNewSchema(sysSchema, packageName, parentUId, resources, localizableValues, properties,
					userConnection);
			}
			return ImportExistingSchema(sysSchema, existingSysSchemaRecordId, parentUId, resources, localizableValues,
				properties, userConnection);
		}

		#endregion

		#region Methods: Internal

		internal static Version GetSchemaDataVersion(string schemaData, UserConnection userConnection) {
			var schemaDataDescriptor = GetSchemaDataDescriptor(schemaData, userConnection);
			string schemaDataVersionString = schemaDataDescriptor.Version;
			if (string.IsNullOrEmpty(schemaDataVersionString) ||
					(!Version.TryParse(schemaDataVersionString, out Version schemaDataVersion))) {
				return null;
			}
			return schemaDataVersion;
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Parses the text, binds the record to the given package and marks it locked and changed.
		/// Optional arguments replace the parent record Id and parent UId from the text. The record
		/// is imported, and only then is its file content saved.
		/// </summary>
		internal virtual string ImportSchemaToWorkspaceByPackageId(string schemaData, Guid packageId, string packageName,
				UserConnection userConnection, Guid? parentSchemaId = null, Guid? parentSchemaUId = null) {
			SchemaDataDescriptor schemaDescriptor = GetSchemaDataDescriptor(schemaData, userConnection);
			SysSchema sysSchema = schemaDescriptor.SysSchema;
			sysSchema.SysPackageId = packageId;
			sysSchema.SysPackageName = packageName;
			// Metadata travels as text in the JSON and is stored as UTF-8 bytes.
			sysSchema.SetBytesValue("MetaData", Encoding.UTF8.GetBytes(schemaDescriptor.SchemaMetaData));
			sysSchema.IsLocked = true;
			sysSchema.IsChanged = true;
			if (parentSchemaId.HasValue) {
				sysSchema.ParentId = parentSchemaId.Value;
			}
			if (parentSchemaUId.HasValue) {
				schemaDescriptor.ParentUId = parentSchemaUId.Value;
			}
			string resultMessage = ImportSchemaToWorkspaceByPackageId(schemaDescriptor, sysSchema, packageName,
					userConnection);
			// Content is saved after the record import, using the descriptor's parsed strings.
			SaveSchemaContent(schemaDescriptor, sysSchema, userConnection);
			return resultMessage;
		}

		internal virtual string ImportSchemaToWorkspaceByPackageId(SchemaDataDescriptor schemaDescriptor,
				SysSchema sysSchema, string packageName, UserConnection userConnection) {
			string resultMessage = string.Empty;
			// An extending route is taken only when ExtendParent was present in the text and true.
			// A missing field counts as non-extending.
			if (sysSchema.GetIsColumnValueLoaded("ExtendParent") && sysSchema.ExtendParent) {
				resultMessage = ImportExtendingSchema(sysSchema, packageName, schemaDescriptor.ParentUId,
					schemaDescriptor.Resources, schemaDescriptor.LocalizableValues, schemaDescriptor.Properties,
					userConnection);
			} else {
				resultMessage = ImportNotExtendingSchema(sysSchema, packageName, schemaDescriptor.ParentUId,
					schemaDescriptor.Resources, schemaDescriptor.LocalizableValues, schemaDescriptor.Properties,
					userConnection);
			}
			return resultMessage;
		}

		/// <summary>
		/// Reads the schema item from its stored metadata, stamps the package UId on both schema
		/// and item, and saves through the process manager path or the generic metadata save.
		/// </summary>
		internal virtual void SetSchemaPropertiesInMetaData(SysSchema sysSchema, ISchemaManager schemaManager,
				UserConnection userConnection) {
			ISchemaManagerItem item = schemaManager.GetItemFromMetaData(sysSchema.UId, userConnection);
			Schema schema = (Schema)item.Instance;
			Guid packageUId = WorkspaceUtilities.GetPackageUIdById(sysSchema.SysPackageId, userConnection);
			schema.PackageUId = item.PackageUId = packageUId;
			var processSchemaManager = schemaManager as ProcessSchemaManager;
			if (processSchemaManager != null) {
				SaveProcessSchema((ISchemaManagerItem<ProcessSchema>)item, sysSchema, processSchemaManager, userConnection);
			} else {
				schemaManager.SaveSchemaMetaData(item, sysSchema.Id, userConnection);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Fetches the schema by record Id and returns it as indented JSON in the format read by
		/// GetSchemaDataDescriptor. Throws ItemNotFoundException when no record has that Id.
		/// </summary>
		public static string ExportSchema(Guid schemaId, SystemUserConnection systemUserConnection) {
			var rootSchema = new SysSchema(systemUserConnection);
			// First fetch loads only ManagerName and UId, which is enough to choose the manager
			// before the full record is loaded.
			if (!rootSchema.FetchFromDB("Id", schemaId, new[] {"ManagerName", "UId"}, true)) {
				throw new ItemNotFoundException(new LocalizableString("Norlelia.Core",
					"ManagerItemCollection.Exception.ItemNotFoundBy.UId"), new[] {schemaId.ToString()});
			}
			// Process schemas are flagged as delivered before export.
			if (systemUserConnection.GetSchemaManager(rootSchema.ManagerName) is IBaseProcessSchemaManager
					baseProcessSchemaManager) {
				baseProcessSchemaManager.SetIsDeliveredPropertyValue(rootSchema.UId, true);
			}
			// Second fetch loads every column used below.
			rootSchema.FetchFromDB(schemaId, true);
			var jsonWriterSettings = new JsonDataWriterSettings {WriteDefValues = true, Encoding = Encoding.UTF8};
			using (var stream = new MemoryStream()) {
				using (var writer = new JsonDataWriter(jsonWriterSettings, stream)) {
					// Version is the version of the assembly running the export, which
					// GetSchemaDataVersion can read back later.
					writer.WriteValue("Version", Assembly.GetExecutingAssembly().GetName().Version.ToString(), string.Empty);
					writer.WriteValue("UId", rootSchema.UId, Guid.Empty);
					writer.WriteValue("ManagerName", rootSchema.ManagerName, string.Empty);
					writer.WriteValue("Name", rootSchema.Name, string.Empty);
					writer.WriteValue("Caption", rootSchema.Caption, string.Empty);
					var parent = new SysSchema(systemUserConnection);
					// ParentUId is written only when a parent record is found. Otherwise the field
					// is absent and import leaves ParentUId empty.
					if (parent.FetchFromDB("Id", rootSchema.ParentId, new Collection<string> {"UId"}, true)) {
						writer.WriteValue("ParentUId", parent.UId, Guid.Empty);
					}
					writer.WriteValue("ExtendParent", rootSchema.ExtendParent, false);
					writer.WriteValue("DenyExtending", rootSchema.DenyExtending, false);
					writer.WriteValue("IncludeDependenciesSource", rootSchema.IncludeDependenciesSource, false);
					writer.WriteValue("Description", rootSchema.Description, string.Empty);
					if (rootSchema.ManagerName == "ClientUnitSchemaManager") {
						var types = new[] { SchemaContentType.Less, SchemaContentType.Js };
						InnerWriteContentFromReader(systemUserConnection, rootSchema, writer, types);
					} else if (rootSchema.ManagerName == "SourceCodeSchemaManager") {
						var types = new[] { SchemaContentType.SourceCode };
						InnerWriteContentFromReader(systemUserConnection, rootSchema, writer, types);
					}
					// Metadata bytes are decoded by StreamReader, which defaults to UTF-8,
					// matching the UTF-8 encoding used on import.
					using (var metaBuffer = new MemoryStream(rootSchema.GetBytesValue("MetaData"))) {
						metaBuffer.Position = 0L;
						using (var streamReader = new StreamReader(metaBuffer)) {
							writer.WriteValue("MetaData", streamReader.ReadToEnd(), string.Empty);
						}
						metaBuffer.Flush();
					}
					// Same rule as ImportSchema: an extending schema's localizable values belong
					// to the parent record in the schema's own package.
					Guid recordId = rootSchema.ExtendParent ? rootSchema.ParentId : rootSchema.Id;
					Guid packageId = rootSchema.SysPackageId;
					ExportSchemaLocalizableValues(recordId, packageId, writer, systemUserConnection);
					ExportSchemaProperties(schemaId, writer, systemUserConnection);
				}
				// After indenting, a line break is put before every \n escape so that multi-line
				// values read line by line. GetSchemaDataDescriptor removes it again.
				return Norlelia.Common.Json.Json.FormatJsonString(stream.ToString(Encoding.UTF8), Formatting.Indented)
					.Replace(@"\n", Environment.NewLine + "\\n");
			}
		}

		/// <summary>
		/// Public entry point. It finds the package by UId inside the current workspace, throwing
		/// ImportException when it is missing, and imports with a fresh importer.
		/// </summary>
		public static string ImportSchemaToWorkspace(string schemaData, Guid packageUId, UserConnection userConnection) {
			var package = new SysPackage(userConnection.AppConnection.SystemUserConnection);
			var primaryColumnValues = new Dictionary<string, object>{
				{"UId", packageUId},
				{"SysWorkspace", userConnection.Workspace.Id}
			};
			if (!package.FetchFromDB(primaryColumnValues, true)) {
				throw new ImportException(string.Format(
					new LocalizableString("Norlelia.Core", "SchemaImporter.Error.PackageNotFoundException"),
					packageUId.ToString(), userConnection.Workspace.Name));
			}
			// No SchemaLocker is set here, so TryLockSchema creates its own.
			var schemaImporter = new SchemaImporter();
			return schemaImporter.ImportSchemaToWorkspaceByPackageId(schemaData, package.Id, package.Name, userConnection);
		}

		#endregion

		#region Class: SchemaDataDescriptor

		/// <summary>
		/// Holds what GetSchemaDataDescriptor parses: the record, the version, the parent UId, the
		/// metadata, the three content strings, and the resource, localizable value and property
		/// collections.
		/// </summary>
		internal class SchemaDataDescriptor
		{

			#region Fields: Private

			private Dictionary<string, string> _resources;

			private List<SysLocalizableValue> _localizableValues;

			private Dictionary<string, string> _properties;

			#endregion

			#region Properties: Public

			public SysSchema SysSchema {
				get; set;
			}

			public string Version {
				get; set;
			}

			public Guid ParentUId {
				get; set;
			}

			public string SchemaMetaData {
				get; set;
			}

			public string JsContent {
				get; set;
			}

			public string LessContent {
				get; set;
			}

			public string CsharpContent {
				get; set;
			}

			/// <summary>
			/// The collections are created on first access, so the parser can add to them and the
			/// import code can enumerate them without null checks.
			/// </summary>
			public Dictionary<string, string> Resources => _resources ?? (_resources = new Dictionary<string, string>());

			public List<SysLocalizableValue> LocalizableValues =>
				_localizableValues ?? (_localizableValues = new List<SysLocalizableValue>());

			public Dictionary<string, string> Properties => _properties ?? (_properties = new Dictionary<string, string>());

			#endregion

		}

		#endregion

	}

	#endregion

}
