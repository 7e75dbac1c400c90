/*
 * Converts entities of a given entity schema to and from a JSON package-data document. Serialize
 * writes a PackageData collection with one Row collection per entity. Each row entry holds the
 * column UId, optionally the column name, the value, and a display value for lookups. Deserialize
 * walks the same layout and fills new entities of the schema it is given. When UseLookupUIdValue
 * is on, lookups to SysSchema and SysPackage are written as the referenced record's UId and read
 * back as the Id of the matching record in the current workspace, using queries built on first use
 * and cached per instance.
 */
namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	/// <summary>
	/// Package schema data utilities.
	/// </summary>
	public class PackageSchemaDataUtilities {

		#region Constants: private

		/// <summary>
		/// Names of the query parameters. The Initialize methods create the parameters under these
		/// names and the lookup helpers find them by the same names before each run, so a rename
		/// must stay consistent across both.
		/// </summary>
		private const string IdParameterName = "IdParam";
		private const string UIdParameterName = "UIdParam";

		#endregion

		#region Constructors: public

		/// <summary>
		/// Initializes a new instance of the <see cref="PackageSchemaDataUtilities"/> class.
		/// </summary>
		/// <param name="userConnection">The user connection.</param>
		public PackageSchemaDataUtilities(UserConnection userConnection) {
			_userConnection = userConnection;
		}

		#endregion

		#region Fields: private

		private readonly UserConnection _userConnection;
		/// <summary>
		/// Schema of the entities being read. Only Deserialize sets it, and the private read
		/// helpers create entities and resolve columns from it, so they work only within a
		/// Deserialize call.
		/// </summary>
		private EntitySchema _schema;
		private Collection<string> _useUIdSchemaNames;
		private JsonDataWriterSettings _dataWriterSettings;
		/// <summary>
		/// Each query is built once per instance on first use and then reused. Every call
		/// overwrites its parameter value, and for the UId-by-Id query also its source table,
		/// before executing.
		/// </summary>
		private Select _uidByIdSelect;
		private Select _idByUIdSysSchemaSelect;
		private Select _idByUIdSysPackageSelect;

		#endregion

		#region Properties: private

		/// <summary>
		/// Reference schemas whose lookup values are exchanged by UId instead of Id when
		/// UseLookupUIdValue is set.
		/// </summary>
		private Collection<string> UseUIdSchemaNames {
			get {
				if (_useUIdSchemaNames == null) {
					_useUIdSchemaNames = new Collection<string> { "SysSchema", "SysPackage" };
				}
				return _useUIdSchemaNames;
			}
		}

		/// <summary>
		/// WriteDefValues is on so that entries whose value equals the given default, such as a
		/// null Value, are still written out.
		/// </summary>
		private JsonDataWriterSettings DataWriterSettings {
			get {
				if (_dataWriterSettings == null) {
					_dataWriterSettings = new JsonDataWriterSettings {
						Formatting = global::Newtonsoft.Json.Formatting.Indented,
						WriteDefValues = true
					};
				}
				return _dataWriterSettings;
			}
		}

		private Select UIdByIdSelect {
			get {
				if (_uidByIdSelect == null) {
					InitializeUIdByIdSelect();
				}
				return _uidByIdSelect;
			}
		}

		private Select IdByUIdSysSchemaSelect {
			get {
				if (_idByUIdSysSchemaSelect == null) {
					InitializeIdByUIdSysSchemaSelect();
				}
				return _idByUIdSysSchemaSelect;
			}
		}

		private Select IdByUIdSysPackageSelect {
			get {
				if (_idByUIdSysPackageSelect == null) {
					InitializeIdByUIdSysPackageSelect();
				}
				return _idByUIdSysPackageSelect;
			}
		}

		#endregion

		#region Properties: internal

		/// <summary>
		/// When true, lookups to SysSchema and SysPackage are translated: Id to UId on write, and
		/// UId to Id on read.
		/// </summary>
		internal bool UseLookupUIdValue { get; set; }

		#endregion

		#region Properties: public

		/// <summary>
		/// When true, each row entry also carries the column name. GetColumnValue skips a
		/// ColumnName property if present, so files written either way can be read.
		/// </summary>
		public bool SerializeColumnName { get; set; }

		#endregion

		#region Methods: private

		/// <summary>
		/// Creates one entity and applies the entries of its row in file order, each through
		/// ReadColumnValue.
		/// </summary>
		private Entity ReadDataEntity(DataReader reader) {
			Entity entity = _schema.CreateEntity(_userConnection);
			reader.ReadInto();
			while (reader.ReadNextCollectionItem()) {
				ReadColumnValue(reader, entity);
			}
			reader.ReadOut();
			return entity;
		}

		/// <summary>
		/// Reads one row entry in the order SchemaColumnUId, optional ColumnName, Value, and
		/// DisplayValue for lookups. An entry whose UId matches no column of the schema is stepped
		/// through and then ignored.
		/// </summary>
		private void ReadColumnValue(DataReader dataReader, Entity entity) {
			dataReader.ReadInto();
			EntitySchemaColumn column = GetEntitySchemaColumn(dataReader);
			dataReader.Read();
			object columnValue = null;
			try {
				columnValue = GetColumnValue(dataReader, column);
				// A value whose string form is "null" is stored as a null column value.
				if (columnValue != null && columnValue.ToString() == "null") {
					columnValue = null;
				}
			} catch (FormatException e) {
				string exceptionMessage = string.Format(new LocalizableString("Norlelia.Core",
					"PackageSchemaDataUtilities.Exception.ColumnValueInvalidFormat"), column.Name, column.UId);
				throw new ArgumentException(exceptionMessage, e);
			}
			dataReader.Read();
			string displayValue = null;
			bool isLookupValue = false;
			if (column != null) {
				// Lookup columns of localization schemas are treated as plain values: no
				// DisplayValue is read for them, and they are set without display text.
				isLookupValue = IsLookupColumn(column) && _schema.Kind != EntitySchemaKind.Localization;
				if (isLookupValue) {
					displayValue = GetColumnDisplayValue(dataReader, column);
					dataReader.Read();
				}
			} else {
				dataReader.Read();
			}
			dataReader.ReadOut();
			if (column == null) {
				return;
			}
			if (isLookupValue) {
				entity.SetColumnBothValues(column, columnValue, displayValue);
			} else {
				// Binary values arrive as a Stream and go through the stream setter rather than
				// SetColumnValue.
				if (column.DataValueType is BinaryDataValueType) {
					entity.SetStreamValue(column.ColumnValueName, (Stream)columnValue);
				} else {
					entity.SetColumnValue(column, columnValue);
				}
			}
		}

		private bool IsLookupColumn(EntitySchemaColumn column) {
			return column.IsLookupType;
		}

		private EntitySchemaColumn GetEntitySchemaColumn(DataReader dataReader) {
			// Each entry must start with SchemaColumnUId; any other first property stops reading
			// with InvalidObjectStateException. An unknown UId gives a null column, which the
			// callers tolerate.
			if (dataReader.CurrentName != "SchemaColumnUId") {
				throw new InvalidObjectStateException(string.Format(new LocalizableString("Norlelia.Core",
					"PackageFileStorage.Exception.WrongProperty"), "SchemaColumnUId", dataReader.CurrentName));
			}
			return _schema.Columns.FindByUId(dataReader.GetGuidValue());
		}

		/// <summary>
		/// Only the two names in UseUIdSchemaNames reach here through IsUsedUIdSchema. Each name
		/// maps the stored UId to the Id of the record in the current workspace.
		/// </summary>
		private Guid GetLookupUIdValueForRead(string referenceSchemaName, Guid value) {
			switch (referenceSchemaName) {
				case "SysSchema":
					return GetSysSchemaIdValueByUId(value);
				case "SysPackage":
					return GetSysPackageIdValueByUId(value);
				default:
					return Guid.Empty;
			}
		}

		private object GetLookupValueForRead(EntitySchemaColumn column, Guid value) {
			object result = value;
			if (IsUsedUIdSchema(column)) {
				return GetLookupUIdValueForRead(column.ReferenceSchema.Name, value);
			}
			return result;
		}

		/// <summary>
		/// Guid columns, lookups included, are stored as strings. An empty string gives null.
		/// Otherwise the text is parsed as a Guid, which throws FormatException if malformed, and
		/// is translated when IsUsedUIdSchema holds. Other types are read as the column's value
		/// type.
		/// </summary>
		private object GetColumnValue(DataReader dataReader, EntitySchemaColumn column) {
			if (column == null) {
				return null;
			}
			if (dataReader.CurrentName == "ColumnName") {
				dataReader.Read();
			}
			if (dataReader.CurrentName != "Value") {
				throw new InvalidObjectStateException(string.Format(new LocalizableString("Norlelia.Core",
					"PackageFileStorage.Exception.WrongProperty"), "Value", dataReader.CurrentName));
			}
			if (column.DataValueType is GuidDataValueType) {
				var value = dataReader.GetStringValue();
				if (string.IsNullOrEmpty(value)) {
					return null;
				}
				return GetLookupValueForRead(column, new Guid(value));
			}
			return dataReader.GetValue(column.DataValueType.ValueType);
		}

		private string GetColumnDisplayValue(DataReader dataReader, EntitySchemaColumn column) {
			if (column == null) {
				return null;
			}
			if (dataReader.CurrentName != "DisplayValue") {
				throw new InvalidObjectStateException(string.Format(new LocalizableString("Norlelia.Core",
					"PackageFileStorage.Exception.WrongProperty"), "DisplayValue", dataReader.CurrentName));
			}
			return dataReader.GetStringValue();
		}

		/// <summary>
		/// Finds the UId of the referenced record by its Id. It does this by pointing the shared
		/// query at the reference schema's table before running it.
		/// </summary>
		private Guid GetLookupValueForWrite(EntitySchemaColumn column, object value) {
			if (value == null) {
				return Guid.Empty;
			}
			string referenceSchemaName = column.ReferenceSchema.Name;
				UIdByIdSelect.SourceExpression.SchemaName = referenceSchemaName;
				UIdByIdSelect.Parameters.FindByName(IdParameterName).Value = value;
				return UIdByIdSelect.ExecuteScalar<Guid>();
		}

		private void WriteSchemaColumnUId(JsonDataWriter writer, Guid value) {
			writer.WriteValue("SchemaColumnUId", value, Guid.Empty);
		}

		private void WriteSchemaColumnName(JsonDataWriter writer, string value) {
			if (SerializeColumnName) {
				writer.WriteValue("ColumnName", value, string.Empty);
			}
		}

		private void WriteGuidValue(JsonDataWriter writer, Guid value) {
			// Guid.Empty is written as null, and the reader turns a null or empty string back into
			// null. An empty Guid therefore round-trips as a null value.
			writer.WriteValue("Value", typeof(String), GuidUtilities.IsEmpty(value) ? null : value.ToString(), null);
		}

		private void WriteGuidRow(JsonDataWriter writer, Guid columnUId, Guid value) {
			writer.WriteStartObject();
			WriteSchemaColumnUId(writer, columnUId);
			WriteGuidValue(writer, value);
			writer.WriteFinishObject();
		}

		private bool IsUsedUIdSchema(EntitySchemaColumn column) {
			// All three conditions must hold: the translation flag is set, the column is a lookup,
			// and it references SysSchema or SysPackage.
			return UseLookupUIdValue && column.IsLookupType && UseUIdSchemaNames.Contains(column.ReferenceSchema.Name);
		}

		/// <summary>
		/// Looks up the SysSchema Id by UId, limited to schemas whose package belongs to the
		/// current workspace. When nothing matches, the query yields Guid.Empty and
		/// ItemNotFoundException is raised.
		/// </summary>
		private Guid GetSysSchemaIdValueByUId(Guid uidValue) {
			Guid id = Guid.Empty;
			IdByUIdSysSchemaSelect.Parameters.GetByName(UIdParameterName).Value = uidValue;
			id = IdByUIdSysSchemaSelect.ExecuteScalar<Guid>();
			if (GuidUtilities.IsEmpty(id)) {
				throw new ItemNotFoundException(id.ToString());
			}
			return id;
		}

		/// <summary>
		/// Looks up the SysPackage Id by UId within the current workspace. When nothing matches,
		/// ItemNotFoundException is raised.
		/// </summary>
		private Guid GetSysPackageIdValueByUId(Guid uidValue) {
			Guid id = Guid.Empty;
			IdByUIdSysPackageSelect.Parameters.GetByName(UIdParameterName).Value = uidValue;
			id = IdByUIdSysPackageSelect.ExecuteScalar<Guid>();
			if (GuidUtilities.IsEmpty(id)) {
				throw new ItemNotFoundException(id.ToString());
			}
			return id;
		}

		/// <summary>
		/// Writes one row entry for the given column: SchemaColumnUId, then ColumnName when
		/// enabled, then Value in a form chosen by the column's data type.
		/// </summary>
		private void WriteRow(JsonDataWriter writer, Entity entity, Guid columnUId) {
			EntitySchemaColumn schemaColumn = entity.Schema.Columns.GetByUId(columnUId);
			DataValueType dataValueType = schemaColumn.DataValueType;
			writer.WriteStartObject();
			WriteSchemaColumnUId(writer, columnUId);
			WriteSchemaColumnName(writer, schemaColumn.Name);
			if (dataValueType is BinaryDataValueType) {
				Stream columnValue = entity.GetStreamValue(schemaColumn.ColumnValueName);
				writer.WriteValue("Value", columnValue);
			} else if (dataValueType is GuidDataValueType) {
				// A null Guid is treated as Guid.Empty, which WriteGuidValue then writes as null.
				object columnValueObject = entity.GetColumnValue(schemaColumn.ColumnValueName) ?? Guid.Empty;
				Guid columnValue = IsUsedUIdSchema(schemaColumn) ? GetLookupValueForWrite(schemaColumn, columnValueObject) : (Guid)columnValueObject;
				WriteGuidValue(writer, columnValue);
				// Lookups also carry display text, but only when that column value was loaded.
				// Otherwise null is passed against a default of empty string.
				if (dataValueType is LookupDataValueType) {
					object displayValue = null;
					if (entity.ColumnValues.GetByName(schemaColumn.DisplayColumnValueName).IsLoaded) {
						displayValue = entity.GetColumnValue(schemaColumn.DisplayColumnValueName);
					}
					writer.WriteValue("DisplayValue", typeof(String), displayValue, string.Empty);
				}
			} else if (dataValueType is DateTimeDataValueType) {
				object columnValue = entity.GetColumnValue(schemaColumn.ColumnValueName);
				// A null date is written with the string type, since there is no date value to
				// format.
				Type typeParam = columnValue != null ? dataValueType.ValueType : typeof(string);
				// TimeSpan values are written as DateTime of the current day.
				if (columnValue is TimeSpan) {
					// Days and milliseconds are dropped. For example, a TimeSpan of 1.02:03:04.500
					// becomes today's date at 02:03:04.
					TimeSpan timeSpan = (TimeSpan)columnValue;
					columnValue = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds);
				}
				writer.WriteValue("Value", typeParam, columnValue, null);
			} else {
				object columnValue = entity.GetColumnValue(schemaColumn.ColumnValueName);
				writer.WriteValue("Value", dataValueType.ValueType, columnValue, null);
			}
			writer.WriteFinishObject();
		}

		private void InitializeUIdByIdSelect() {
			// The table name is left empty here; GetLookupValueForWrite sets it from the reference
			// schema before each execution.
			_uidByIdSelect = new Select(_userConnection)
				.Column("UId")
				.From(string.Empty)
				.Where("Id").IsEqual(new QueryParameter(IdParameterName, null)) as Select;
			_uidByIdSelect.InitializeParameters();
		}

		private void InitializeIdByUIdSysSchemaSelect() {
			// The join to SysPackage restricts matches to schemas of packages in the connection's
			// workspace. That workspace Id is fixed when the query is first built.
			_idByUIdSysSchemaSelect = new Select(_userConnection)
				.Top(1)
				.Column("SysSchema", "Id")
				.From("SysSchema")
				.InnerJoin("SysPackage").On("SysSchema", "SysPackageId").IsEqual("SysPackage", "Id")
				.Where("SysSchema", "UId").IsEqual(new QueryParameter(UIdParameterName, null))
				.And("SysPackage", "SysWorkspaceId").IsEqual(Column.Parameter(_userConnection.Workspace.Id)) as Select;
			_idByUIdSysSchemaSelect.InitializeParameters();
		}

		private void InitializeIdByUIdSysPackageSelect() {
			_idByUIdSysPackageSelect = new Select(_userConnection)
				.Top(1)
				.Column("Id")
				.From("SysPackage")
				.Where("SysWorkspaceId").IsEqual(Column.Parameter(_userConnection.Workspace.Id))
				.And("UId").IsEqual(new QueryParameter(UIdParameterName, null)) as Select;
			_idByUIdSysPackageSelect.InitializeParameters();
		}

		#endregion

		#region Methods: public

		/// <summary>
		/// Gets serialized column value string.
		/// </summary>
		/// <param name="columnUId">Primary column UId.</param>
		/// <param name="value">Value.</param>
		/// <returns>Row json string in mode <see cref="DataRowSerializationMode"/>.Column.</returns>
		public string GetSerializedPrimaryColumnValueString(Guid columnUId, Guid value) {
			// Builds the same PackageData/Row layout as Serialize for a single Guid entry, then
			// cuts out just that entry object.
			using (var stream = new MemoryStream()) {
				using (JsonDataWriter jsonWriter = new JsonDataWriter(DataWriterSettings, stream)) {
					jsonWriter.WriteStartCollection("PackageData");
					jsonWriter.WriteStartObject();
					jsonWriter.WriteStartCollection("Row");
					WriteGuidRow(jsonWriter, columnUId, value);
					jsonWriter.WriteFinishCollection();
					jsonWriter.WriteFinishObject();
					jsonWriter.WriteFinishCollection();
				}
				stream.Position = 0;
				var stringContent = StreamUtilities.GetContent(stream);
				// The row entry is the only innermost object, so the last '{' opens it and the
				// first '}' closes it, as long as the written values contain no braces. The +1
				// keeps the closing brace, so the result runs from the entry's '{' through its '}'
				// inclusive.
				var currentCulturePos = stringContent.LastIndexOf('{');
				var originalCulturePos = stringContent.IndexOf('}');
				return stringContent.Substring(currentCulturePos, originalCulturePos - currentCulturePos + 1);
			}
		}
		/// <summary>
		/// Deserialize data entities.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="schema">The entity schema.</param>
		/// <returns></returns>
		public ICollection<Entity> Deserialize(Stream stream, EntitySchema schema) {
			// Must be set before reading starts, because ReadDataEntity and ReadColumnValue use it
			// for every entity and column.
			_schema = schema;
			var result = new Collection<Entity>();
			// Disposing the StreamReader also closes the caller's stream.
			using (var streamReader = new StreamReader(stream)) {
				using (var dataReader = new JsonDataReader(streamReader)) {
					// Moves onto the PackageData collection and steps into it; each item of that
					// collection becomes one entity.
					dataReader.Read();
					dataReader.ReadInto();
					while (dataReader.ReadNextCollectionItem()) {
						result.Add(ReadDataEntity(dataReader));
					}
					dataReader.ReadOut();
				}
			}
			return result;
		}

		/// <summary>
		/// Serialize entities.
		/// </summary>
		/// <param name="stream">The stream.</param>
		/// <param name="entities">The entities.</param>
		/// <param name="columnUIds">The column UIds.</param>
		public void Serialize(Stream stream, IEnumerable<Entity> entities, IEnumerable<Guid> columnUIds) {
			// Every entity gets one entry per UId in columnUIds, in that order. The UId sequence
			// is enumerated again for each entity.
			using (JsonDataWriter writer = new JsonDataWriter(DataWriterSettings, stream)) {
				writer.WriteStartCollection("PackageData");
				foreach (Entity entity in entities) {
					writer.WriteStartObject();
					writer.WriteStartCollection("Row");
					foreach (Guid columnUId in columnUIds) {
						WriteRow(writer, entity, columnUId);
					}
					writer.WriteFinishCollection();
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
		}

		#endregion

	}
}
