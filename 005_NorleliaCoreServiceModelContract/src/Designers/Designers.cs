/*
 * Defines the data contracts that pass design schemas, schema creation and parent change requests,
 * and designer responses between client and service, under the JSON names given in each
 * DataMember. Schema DTOs build on one another by inheritance: BaseDesignItemDto holds identity,
 * package, body and save flags, BaseDesignSchemaDto adds localizable text lists that are created
 * on first read, and the client unit and entity schema DTOs add their own members.
 * DesignItemDependencies turns the schemas and entity columns that a design item needs into
 * package element dependencies for a user connection. BoundSchemaDataResponse keeps row data both
 * as dictionaries and as a JSON string that is rebuilt each time Items is set.
 */
namespace Norlelia.Core.ServiceModelContract.Designers
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.IO;
	using System.Runtime.Serialization;
	using System.Runtime.Serialization.Json;
	using System.Text;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Packages.DependencyActualizer;

	/// <summary>
	/// Request to give the client unit schema carried in ClientUnitSchema the parent identified by
	/// NewParentUid.
	/// </summary>
	[DataContract]
	public class ApplyParentRequestDto
	{

		#region Properties: Public

		[DataMember(Name = "clientUnitSchema")]
		public ClientUnitDesignSchemaDto ClientUnitSchema {
			get; set;
		}

		[DataMember(Name = "newParentUid")]
		public Guid NewParentUid {
			get; set;
		}

		/// <summary>
		/// Nullable, so a request that leaves this out stays distinguishable from one that sends
		/// false.
		/// </summary>
		[DataMember(Name = "useSchemaForPageCodeDesigner")]
		public bool? UseSchemaForPageCodeDesigner {
			get; set;
		}

		/// <summary>
		/// The JSON name is userLevelSchema, not isUserLevelSchema, so clients must send the
		/// shorter name.
		/// </summary>
		[DataMember(Name = "userLevelSchema")]
		public bool IsUserLevelSchema {
			get; set;
		}

		#endregion
	}

	/// <summary>
	/// The constraint limits DesignSchema to schema DTOs, so one contract serves both client unit
	/// and entity schemas, which both derive from BaseDesignSchemaDto.
	/// </summary>
	[DataContract]
	public class AssignParentSchemaRequestDto<TSchemaDto>
		where TSchemaDto : BaseDesignSchemaDto
	{

		#region Properties: Public

		[DataMember(Name = "designSchema")]
		public TSchemaDto DesignSchema {
			get; set;
		}

		/// <summary>
		/// The initializer sets the value a Guid already has by default, so an absent
		/// parentSchemaUId reads as Guid.Empty whether or not the constructor ran.
		/// </summary>
		[DataMember(Name = "parentSchemaUId")]
		public Guid ParentSchemaUId {
			get; set;
		} = Guid.Empty;

		[DataMember(Name = "useFullHierarchy")]
		public bool UseFullHierarchy {
			get; set;
		}

		[DataMember(Name = "cultures")]
		public List<string> Cultures {
			get; set;
		}

		#endregion
	}

	/// <summary>
	/// Single item counterpart of AvailableEntitySchemasResponse, with the result under "item"
	/// rather than "items".
	/// </summary>
	[DataContract]
	public class AvailableEntitySchemaByNameResponse : BaseResponse
	{
		[DataMember(Name = "item")]
		public ManagerItemDto Item {
			get; set;
		}
	}

	[DataContract]
	public class AvailableEntitySchemasResponse : BaseResponse
	{
		[DataMember(Name = "items")]
		public ManagerItemDto[] Items {
			get; set;
		}
	}

	[DataContract]
	public class AvailableParentSchemasResponse : BaseResponse
	{
		[DataMember(Name = "items")]
		public ParentItemDto[] Items {
			get; set;
		}
	}

	/// <summary>
	/// Members shared by every designed item; UId, which GetItemUId reads, is not declared here and
	/// comes through MetaItemDto.
	/// </summary>
	[DataContract]
	public class BaseDesignItemDto : MetaItemDto
	{
		[DataMember(Name = "id")]
		public Guid Id {
			get; set;
		}

		[DataMember(Name = "package")]
		public WorkspacePackageDto Package {
			get; set;
		}

		[DataMember(Name = "body")]
		public string Body {
			get; set;
		}

		[DataMember(Name = "isReadOnly")]
		public bool IsReadOnly {
			get; set;
		}

		/// <summary>
		/// Read by DesignItemDependencies.GetPackageElementDependencies when building package
		/// dependencies; it has no initializer, so it is null when the client sends none.
		/// </summary>
		[DataMember(Name = "dependencies")]
		public DesignItemDependencies Dependencies {
			get; set;
		}

		[DataMember(Name = "useFullHierarchy")]
		public bool UseFullHierarchy {
			get; set;
		}

		[DataMember(Name = "forceSave")]
		public bool ForceSave {
			get; set;
		}

		[DataMember(Name = "userLevelSchema")]
		public bool IsUserLevelSchema {
			get; set;
		}

		[DataMember(Name = "isFullHierarchyDesignSchema")]
		public bool IsFullHierarchyDesignSchema {
			get; set;
		}
	}

	/// <summary>
	/// Element type of BaseDesignSchemaDto.OptionalProperties; since Value is typed object, the
	/// serializer needs its runtime type to be a known type to write or read it.
	/// </summary>
	[DataContract]
	public class KeyValueObjectPairDto
	{
		[DataMember(Name = "key")]
		public string Key {
			get; set;
		}

		[DataMember(Name = "value")]
		public object Value {
			get; set;
		}
	}

	/// <summary>
	/// The four lists below are serialized through their private fields while the public properties
	/// are marked ignored; each getter replaces a null field with a new empty list, so callers
	/// never get null from them, even after deserialization leaves a field unset.
	/// </summary>
	[DataContract]
	public class BaseDesignSchemaDto : BaseDesignItemDto, ILocalizableDesignItemDto
	{

		#region Fields: Private

		[DataMember(Name = "caption")]
		private List<LocalizableStringDto> _caption;

		[DataMember(Name = "localizableStrings")]
		private List<SchemaLocalizableStringDto> _localizableStrings;

		[DataMember(Name = "description")]
		private List<LocalizableStringDto> _description;

		[DataMember(Name = "addonTypes")]
		private List<string> _addonTypes;

		#endregion

		#region Properties: Public

		[IgnoreDataMember]
		public List<LocalizableStringDto> Caption {
			// Reading Caption on an instance that never had one stores an empty list in the field,
			// so a later serialization writes an empty caption list where it would otherwise have
			// written null.
			get { return _caption ?? (_caption = new List<LocalizableStringDto>()); }
			set { _caption = value; }
		}

		[IgnoreDataMember]
		public List<SchemaLocalizableStringDto> LocalizableStrings {
			get { return _localizableStrings ?? (_localizableStrings = new List<SchemaLocalizableStringDto>()); }
			set { _localizableStrings = value; }
		}

		[IgnoreDataMember]
		public List<LocalizableStringDto> Description {
			get { return _description ?? (_description = new List<LocalizableStringDto>()); }
			set { _description = value; }
		}

		[IgnoreDataMember]
		public List<string> AddonTypes {
			get { return _addonTypes ?? (_addonTypes = new List<string>()); }
			set { _addonTypes = value; }
		}

		/// <summary>
		/// Unlike the four lists above, this is a serialized auto-property; DataContract
		/// deserialization does not run initializers, so it is null after reading a payload without
		/// optionalProperties.
		/// </summary>
		[DataMember(Name = "optionalProperties")]
		public List<KeyValueObjectPairDto> OptionalProperties {
			get; set;
		} = new List<KeyValueObjectPairDto>();

		#endregion
	}

	/// <summary>
	/// LookupValue is declared as a known type so that values of that type inside the object-typed
	/// dictionary entries can be serialized.
	/// </summary>
	[DataContract]
	[KnownType(typeof(LookupValue))]
	public class BoundSchemaDataResponse : BaseResponse
	{

		#region Fields: Private

		/// <summary>
		/// Only this string is serialized, so the response carries the rows as one JSON string
		/// under "items" rather than as nested objects.
		/// </summary>
		[DataMember(Name = "items")]
		private string _serializedItems;

		/// <summary>
		/// Not serialized, and set only through the Items setter, so a deserialized response has
		/// null Items even when the items text is present.
		/// </summary>
		private Dictionary<string, object>[] _items;

		#endregion

		#region Properties: Public

		[IgnoreDataMember]
		public Dictionary<string, object>[] Items {
			get { return _items; }
			// Each assignment rebuilds the JSON text, so changes made to a dictionary in the array
			// after assignment do not reach the serialized items.
			set {
				_items = value;
				// UseSimpleDictionaryFormat writes each dictionary as a plain JSON object keyed by
				// its entries, e.g. {"Name":"A"} instead of a list of Key/Value pairs.
				var settings = new DataContractJsonSerializerSettings {
					UseSimpleDictionaryFormat = true,
					KnownTypes = new[] { typeof(LookupValue) }
				};
				var serializer = new DataContractJsonSerializer(typeof(Dictionary<string, object>[]), settings);
				var serializedItems = string.Empty;
				using (var stream = new MemoryStream()) {
					serializer.WriteObject(stream, Items);
					// DataContractJsonSerializer writes UTF-8 by default, so the bytes are decoded
					// with the same encoding before being stored.
					serializedItems = Encoding.UTF8.GetString(stream.ToArray());
				}
				_serializedItems = serializedItems;
			}
		}

		#endregion
	}

	/// <summary>
	/// Client unit design schema. Entity base class.
	/// </summary>
	[DataContract]
	public class ClientUnitDesignSchemaDto : BaseDesignSchemaDto
	{

		/// <summary>
		/// Schema type.
		/// </summary>
		[DataMember(Name = "schemaType")]
		public int SchemaType {
			// Held as a plain int, while CreateClientUnitSchemaRequestDto sends the same JSON name
			// typed as the ClientUnitSchemaType enum.
			get; set;
		}

		/// <summary>
		/// Schema version: 1.0 or 2.0.
		/// </summary>
		[DataMember(Name = "schemaVersion")]
		public int SchemaVersion {
			get; set;
		}

		/// <summary>
		/// Parent schema.
		/// </summary>
		[DataMember(Name = "parent")]
		public ClientUnitDesignSchemaDto Parent {
			// Read by GetItemUId in place of this schema's own identifier when ExtendParent is
			// set.
			get; set;
		}

		[DataMember(Name = "less")]
		public string Less {
			get; set;
		}

		/// <summary>
		/// Collection of associated message object.
		/// </summary>
		[DataMember(Name = "messages")]
		public List<MessageDto> Messages {
			get; set;
		}

		/// <summary>
		/// Collection of associated file objects.
		/// </summary>
		[DataMember(Name = "images")]
		public List<ImageListSchemaItemDto> Images {
			get; set;
		}

		/// <summary>
		/// When true and Parent is set, GetItemUId reports the parent's UId rather than this
		/// schema's.
		/// </summary>
		[DataMember(Name = "extendParent")]
		public bool ExtendParent {
			get; set;
		}

		/// <summary>
		/// Client unit schema parameters
		/// </summary>
		[DataMember(Name = "parameters")]
		public List<SchemaParameterDto> Parameters {
			get; set;
		}

		[DataMember(Name = "group")]
		public string Group {
			get; set;
		}
	}


	/// <summary>
	/// Resolves which schema identifier a client unit DTO stands for when it only extends a parent.
	/// </summary>
	internal static class ClientUnitDesignSchemaDtoExtensions
	{
		/// <summary>
		/// Example: a DTO with ExtendParent true and a Parent gives Parent.UId; one with
		/// ExtendParent false, or true but with a null Parent, gives its own UId, so a missing
		/// parent is never dereferenced.
		/// </summary>
		internal static Guid GetItemUId(this ClientUnitDesignSchemaDto source) {
			if (source == null) {
				throw new ArgumentNullException(nameof(source));
			}
			return source.ExtendParent && (source.Parent != null) ? source.Parent.UId : source.UId;
		}
	}

	/// <summary>
	/// Short description of a client unit schema, returned by ClientUnitSchemaInfoResponse without
	/// the design body.
	/// </summary>
	[DataContract]
	public class ClientUnitSchemaInfo
	{
		[DataMember(Name = "group")]
		public string Group {
			get; set;
		}

		[DataMember(Name = "schemaType")]
		public int SchemaType {
			get; set;
		}

		[DataMember(Name = "schemaUId")]
		public Guid SchemaUId {
			get; set;
		}
	}

	[DataContract]
	public class ClientUnitSchemaInfoResponse : BaseResponse
	{
		[DataMember(Name = "schemaInfo")]
		public ClientUnitSchemaInfo SchemaInfo {
			get; set;
		}
	}

	[DataContract]
	public class CreateClientUnitSchemaRequestDto : CreateSchemaRequestDto
	{
		/// <summary>
		/// DataContractJsonSerializer writes an enum as its numeric value, so this matches the int
		/// SchemaType of ClientUnitDesignSchemaDto on the wire.
		/// </summary>
		[DataMember(Name = "schemaType")]
		public ClientUnitSchemaType SchemaType {
			get; set;
		}

		[DataMember(Name = "schemaVersion")]
		public int SchemaVersion {
			get; set;
		}

		[DataMember(Name = "extendParent")]
		public bool ExtendParent {
			get; set;
		}

		[DataMember(Name = "group")]
		public string Group {
			get; set;
		}

		[DataMember(Name = "userLevelSchema")]
		public bool IsUserLevelSchema {
			get; set;
		}
	}

	[DataContract]
	public class CreateEntitySchemaRequestDto : CreateSchemaRequestDto
	{
		[DataMember(Name = "extendParent")]
		public bool ExtendParent {
			get; set;
		}
	}

	/// <summary>
	/// Base of the schema creation requests; the JSON name packageUId differs in case from the
	/// property PackageUid.
	/// </summary>
	[DataContract]
	public class CreateSchemaRequestDto : ICreateNewWorkspaceItemRequestDto
	{
		[DataMember(Name = "packageUId")]
		public Guid PackageUid {
			get; set;
		}

		/// <summary>
		/// No initializer, so this is null when the request sends no cultures.
		/// </summary>
		[DataMember(Name = "cultures")]
		public List<string> Cultures {
			get; set;
		}
	}

	[DataContract]
	public class DesignerAddonResponse : BaseResponse
	{
		[DataMember(Name = "addon")]
		public string Addon {
			get; set;
		}
	}

	/// <summary>
	/// Generic wrapper whose design item goes under "schema" whatever its concrete type; the
	/// constraint limits it to BaseDesignItemDto descendants.
	/// </summary>
	[DataContract]
	public class DesignerResponse<T> : BaseResponse
		where T : BaseDesignItemDto
	{
		[DataMember(Name = "schema")]
		public T DesignItem {
			get; set;
		}
	}

	/// <summary>
	/// One entity's required column paths, mapped one to one onto an
	/// EntityColumnsPackageElementDependency.
	/// </summary>
	[DataContract]
	public class EntityColumnsDesignItemDependency
	{

		[DataMember(Name = "entitySchemaName")]
		public string EntitySchemaName {
			get; set;
		}

		/// <summary>
		/// The same collection object is assigned to the package dependency, not copied.
		/// </summary>
		[DataMember(Name = "columnPaths")]
		public ICollection<string> ColumnPaths {
			get; set;
		}
	}

	[DataContract]
	public class DesignItemDependencies
	{

		#region Properties: Public

		[DataMember(Name = "requiredSchemas")]
		public ICollection<Guid> RequiredSchemas {
			get; set;
		}

		[DataMember(Name = "requiredEntityColumns")]
		public EntityColumnsDesignItemDependency[] RequiredEntityColumns {
			get; set;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Returns null, not an empty sequence, when RequiredSchemas is null; otherwise a deferred
		/// projection that creates one SchemaPackageElementDependency per Guid each time it is
		/// enumerated, so a repeated Guid gives repeated dependencies.
		/// </summary>
		private IEnumerable<IPackageElementDependency> MapRequiredSchemas(UserConnection userConnection) {
			var schemas = RequiredSchemas;
			return schemas?.Select(schemaUId => new SchemaPackageElementDependency(userConnection) { SchemaUId = schemaUId });
		}

		/// <summary>
		/// Follows the same null rule as MapRequiredSchemas, turning each array element into one
		/// dependency that carries over the entity name and column paths.
		/// </summary>
		private IEnumerable<IPackageElementDependency> MapRequiredEntityColumns(UserConnection userConnection) {
			var columnsDependencies = RequiredEntityColumns;
			return columnsDependencies?
				.Select(columnsDependency => new EntityColumnsPackageElementDependency(userConnection) {
					EntitySchemaName = columnsDependency.EntitySchemaName,
					ColumnPaths = columnsDependency.ColumnPaths
				});
		}

		#endregion

		#region Methods

		/// <summary>
		/// An iterator, so nothing is mapped until enumeration starts; schema dependencies are
		/// yielded first, then column dependencies, and a null source is skipped. Example: two
		/// required schema Guids and one column entry yield three dependencies, the two schema ones
		/// first; both null yield an empty sequence.
		/// </summary>
		internal IEnumerable<IPackageElementDependency> GetPackageElementDependencies(UserConnection userConnection) {
			var schemaDependencies = MapRequiredSchemas(userConnection);
			var columnsDependencies = MapRequiredEntityColumns(userConnection);
			if (schemaDependencies != null) {
				foreach (IPackageElementDependency schemaDependency in schemaDependencies) {
					yield return schemaDependency;
				}
			}
			if (columnsDependencies != null) {
				foreach (IPackageElementDependency packageElementDependency in columnsDependencies) {
					yield return packageElementDependency;
				}
			}
		}

		#endregion
	}

	/// <summary>
	/// System schema information object.
	/// </summary>
	[DataContract]
	public class EntityDesignSchemaDto : BaseDesignSchemaDto
	{

		#region Properties: Public

		/// <summary>
		/// Collection of schema columns.
		/// </summary>
		[DataMember(Name = "columns")]
		public IEnumerable<EntitySchemaColumnDto> Columns {
			// Columns, InheritedColumns and Indexes start as empty lists only on construction;
			// DataContract deserialization skips initializers, so absent members come back null.
			get; set;
		} = new List<EntitySchemaColumnDto>();

		/// <summary>
		/// Schema primary column.
		/// </summary>
		[DataMember(Name = "primaryColumn")]
		public EntitySchemaColumnDto PrimaryColumn {
			get; set;
		}

		/// <summary>
		/// Schema primary display column.
		/// </summary>
		[DataMember(Name = "primaryDisplayColumn")]
		public EntitySchemaColumnDto PrimaryDisplayColumn {
			get; set;
		}

		/// <summary>
		/// Schema primary image column.
		/// </summary>
		[DataMember(Name = "primaryImageColumn")]
		public EntitySchemaColumnDto PrimaryImageColumn {
			get; set;
		}

		/// <summary>
		/// Schema primary color column.
		/// </summary>
		[DataMember(Name = "primaryColorColumn")]
		public EntitySchemaColumnDto PrimaryColorColumn {
			get; set;
		}

		/// <summary>
		/// Schema primary order column.
		/// </summary>
		[DataMember(Name = "primaryOrderColumn")]
		public EntitySchemaColumnDto PrimaryOrderColumn {
			get; set;
		}

		/// <summary>
		/// Hierarchy column.
		/// </summary>
		[DataMember(Name = "hierarchyColumn")]
		public EntitySchemaColumnDto HierarchyColumn {
			get; set;
		}

		/// <summary>
		/// Column of object owner.
		/// </summary>
		[DataMember(Name = "ownerColumn")]
		public EntitySchemaColumnDto OwnerColumn {
			get; set;
		}

		/// <summary>
		/// Change history schema linked to this source schema.
		/// </summary>
		[DataMember(Name = "trackChangesSchemaName")]
		public string TrackChangesSchemaName {
			get; set;
		}

		/// <summary>
		/// Access rights schema linked to source schema.
		/// </summary>
		[DataMember(Name = "rightSchemaName")]
		public string RightSchemaName {
			get; set;
		}

		/// <summary>
		/// Linked source schema localization schema.
		/// </summary>
		[DataMember(Name = "localizationSchemaName")]
		public string LocalizationSchemaName {
			get; set;
		}

		/// <summary>
		/// Collection of other entities with columns inherited from this entity schema scheme object.
		/// </summary>
		[DataMember(Name = "inheritedColumns")]
		public IEnumerable<EntitySchemaColumnDto> InheritedColumns {
			get; set;
		} = new List<EntitySchemaColumnDto>();

		/// <summary>
		/// Collection of indexes on the scheme entity columns.
		/// </summary>
		[DataMember(Name = "indexes")]
		public IEnumerable<EntitySchemaIndexDto> Indexes {
			get; set;
		} = new List<EntitySchemaIndexDto>();

		/// <summary>
		/// Parent entity schema.
		/// </summary>
		[DataMember(Name = "parentSchema")]
		public EntityDesignSchemaDto ParentSchema {
			// A full nested DTO, so a parent chain is serialized recursively along with this
			// schema.
			get; set;
		}

		/// <summary>
		/// Indicates if this schema extends parent schema.
		/// </summary>
		[DataMember(Name = "extendParent")]
		public bool ExtendParent {
			get; set;
		}

		/// <summary>
		/// Indicates tat this scheme corresponds to the database view.
		/// </summary>
		[DataMember(Name = "isDBView")]
		public bool IsDBView {
			get; set;
		}

		[DataMember(Name = "isSSPAvailable")]
		public bool IsSSPAvailable {
			get; set;
		}

		/// <summary>
		/// Indicates if scheme corresponds to the virtual table.
		/// </summary>
		[DataMember(Name = "isVirtual")]
		public bool IsVirtual {
			get; set;
		}

		/// <summary>
		/// Indicates if records deactivation is used in this scheme.
		/// </summary>
		[DataMember(Name = "useRecordDeactivation")]
		public bool UseRecordDeactivation {
			get; set;
		}

		/// <summary>
		/// Indicates if table should be shown in the advanced management mode.
		/// </summary>
		[DataMember(Name = "showInAdvancedMode")]
		public bool ShowInAdvancedMode {
			get; set;
		}

		/// <summary>
		/// Indicates if changes history is collected and stored on the database level.
		/// </summary>
		[DataMember(Name = "isTrackChangesInDB")]
		public bool IsTrackChangesInDB {
			get; set;
		}

		/// <summary>
		/// Indicates if operation rights administration is indicated for the entity.
		/// </summary>
		[DataMember(Name = "administratedByOperations")]
		public bool AdministratedByOperations {
			get; set;
		}

		/// <summary>
		/// Indicates if columns rights administration is indicated for the entity.
		/// </summary>
		[DataMember(Name = "administratedByColumns")]
		public bool AdministratedByColumns {
			get; set;
		}

		/// <summary>
		/// Indicates if record rights administration is indicated for the entity.
		/// </summary>
		[DataMember(Name = "administratedByRecords")]
		public bool AdministratedByRecords {
			get; set;
		}

		/// <summary>
		/// Indicates if administration of record access denial is indicated for the entity.
		/// </summary>
		[DataMember(Name = "useDenyRecordRights")]
		public bool UseDenyRecordRights {
			get; set;
		}

		/// <summary>
		/// Indicates a setting to use entity's live editing.
		/// </summary>
		[DataMember(Name = "useLiveEditing")]
		public bool UseLiveEditing {
			get; set;
		}

		[DataMember(Name = "masterRecordColumn")]
		public EntitySchemaColumnDto MasterRecordColumn {
			get; set;
		}

		[DataMember(Name = "createdByColumn")]
		public EntitySchemaColumnDto CreatedByColumn {
			get; set;
		}

		[DataMember(Name = "createdOnColumn")]
		public EntitySchemaColumnDto CreatedOnColumn {
			get; set;
		}

		[DataMember(Name = "modifiedByColumn")]
		public EntitySchemaColumnDto ModifiedByColumn {
			get; set;
		}

		[DataMember(Name = "modifiedOnColumn")]
		public EntitySchemaColumnDto ModifiedOnColumn {
			get; set;
		}

		[DataMember(Name = "sourceCode")]
		public string SourceCode {
			get; set;
		}

		/// <summary>
		/// EmitDefaultValue false leaves handledEventNames out of the output entirely when the list
		/// is null.
		/// </summary>
		[DataMember(Name = "handledEventNames", EmitDefaultValue = false)]
		public List<string> HandledEventNames {
			get; set;
		}

		#endregion
	}

	/// <summary>
	/// Reports the schemas found together with names not found and schemas unavailable, the latter
	/// given with both the schema's package and the current package.
	/// </summary>
	[DataContract]
	public class EntityDesignSchemasResponse : BaseResponse
	{
		[DataMember(Name = "schemas")]
		public List<EntityDesignSchemaDto> Schemas {
			get; set;
		}

		[DataMember(Name = "notFoundSchemes")]
		public List<string> NotFoundSchemes {
			get; set;
		}

		[DataMember(Name = "unavailableSchemes")]
		public List<UnavailableSchemaDto> UnavailableSchemes {
			get; set;
		}
	}

	[DataContract]
	public class UnavailableSchemaDto
	{
		[DataMember(Name = "schemaName")]
		public string SchemaName {
			get; set;
		}

		[DataMember(Name = "schemaPackage")]
		public WorkspacePackageDto SchemaPackage {
			get; set;
		}

		[DataMember(Name = "currentPackage")]
		public WorkspacePackageDto CurrentPackage {
			get; set;
		}
	}

	/// <summary>
	/// Default value description of an entity column; ValueSourceType is written as its numeric
	/// enum value, and Value, typed object, needs a known runtime type to serialize.
	/// </summary>
	[DataContract]
	public class EntitySchemaColumnDefValueDto
	{
		/// <summary>
		/// List of enum EntitySchemaColumnDefSource.
		/// </summary>
		[DataMember(Name = "valueSourceType")]
		public EntitySchemaColumnDefSource ValueSourceType {
			get; set;
		}

		[DataMember(Name = "value")]
		public object Value {
			get; set;
		}

		[DataMember(Name = "valueSource")]
		public string ValueSource {
			get; set;
		}

		[DataMember(Name = "sequencePrefix")]
		public string SequencePrefix {
			get; set;
		}

		[DataMember(Name = "sequenceNumberOfChars")]
		public int SequenceNumberOfChars {
			get; set;
		}
	}

	[DataContract]
	public class EntitySchemaColumnValueMaskingSettingsDto
	{
		/// <summary>
		/// Parameterless constructor for code that fills the DTO member by member; DataContract
		/// deserialization does not call it.
		/// </summary>
		public EntitySchemaColumnValueMaskingSettingsDto() {

		}

		/// <summary>
		/// Copies the three settings from the domain object; no null check is made, so a null
		/// source fails on the first member read.
		/// </summary>
		public EntitySchemaColumnValueMaskingSettingsDto(
			EntitySchemaColumnValueMaskingSettings source) {
			Pattern = source.Pattern;
			Replacement = source.Replacement;
			AdminOperationCode = source.AdminOperationCode;
		}

		[DataMember(Name = "pattern")]
		public string Pattern {
			get; set;
		}

		[DataMember(Name = "replacement")]
		public string Replacement {
			get; set;
		}

		[DataMember(Name = "adminOperationCode")]
		public string AdminOperationCode {
			get; set;
		}
	}
}
