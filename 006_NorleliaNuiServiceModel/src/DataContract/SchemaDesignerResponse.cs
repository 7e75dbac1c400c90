/*
 * Builds the serializable schema shapes that the designer sends to clients by copying data from
 * core schema objects in constructors. BaseSchema copies identity, names, localized caption and
 * description, and package data. EntitySchema adds flags, key column UIds and a map of columns
 * keyed by column UId string, each built by the EntitySchemaColumn constructor.
 * GetElementsDictionary flattens a MetaItem collection into nested string maps using each element
 * type's design mode descriptor. The generic response types wrap one schema or a list of them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Core.ServiceModelContract;
	using Norlelia.Core.DB;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.Core;
	using Norlelia.Common;
	using Norlelia.Nui.ServiceModel.Extensions;
	using System.Linq;

	[DataContract]
	public class BaseSchema
	{
		/// <summary>
		/// The protected parameterless constructor lets subclasses and deserialization create an
		/// instance without a core schema.
		/// </summary>
		protected BaseSchema() { }
		public BaseSchema(Schema schema)
		{
			UId = schema.UId;
			RealUId = schema.RealUId;
			Name = schema.Name;
			// Localized caption and description become plain string maps so they serialize as JSON
			// objects.
			Caption = schema.Caption.ToDictionary();
			Description = schema.Description.ToDictionary();
			ExtendParent = schema.ExtendParent;
			PackageUId = schema.PackageUId;
		}

		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		[DataMember(Name = "realUId")]
		public Guid RealUId { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "caption")]
		public Dictionary<string, string> Caption { get; set; }

		[DataMember(Name = "description")]
		public Dictionary<string, string> Description { get; set; }

		[DataMember(Name = "extendParent")]
		public bool ExtendParent { get; set; }

		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }

		/// <summary>
		/// Returns one inner map per element, holding property name to string value for each
		/// non-null settings property. The outer key is the element UId string, or its Name when
		/// useNameAsKey is true.
		/// </summary>
		protected Dictionary<string, Dictionary<string, string>> GetElementsDictionary<T>(Schema schema, 
			IEnumerable<T> collection, bool useNameAsKey = false) where T: MetaItem {
			var dictionary = new Dictionary<string, Dictionary<string, string>>();
			foreach (var element in collection) {
				// The descriptor lists the properties to export for the element's runtime type, so
				// each element in a mixed collection gets its own property set.
				DesignModeClassDescriptor descriptor = schema.SystemUserConnection.AppConnection.DesignModeClassResolver
					.ResolveClass(element.GetType(), DesignModeItemKind.Struct, DesignModeUsageType.Settings, null, null);
				var propertyDictionary = new Dictionary<string, string>();
				foreach (var property in descriptor.Properties) {
					object value = element.GetPropertyValue(property.Name);
					// Null properties are left out of the map entirely instead of being written as
					// empty strings.
					if (value == null) {
						continue;
					}
					// A DataValueType object is replaced by its UId, so the value becomes a GUID
					// string rather than the object's ToString text.
					var dataValueType = value as Core.DataValueType;
					if (dataValueType != null) {
						value = dataValueType.UId;
					}
					// Booleans are lowered so clients get JSON style text, for example true
					// becomes "True" through ToString and then "true".
					if (property.PropertyType == PropertyType.Boolean) {
						value = value.ToString().ToLower();
					}
					propertyDictionary.Add(property.Name.ToLowerCamelCase(), value.ToString());
				}
				// Dictionary.Add throws if two elements share a UId, or a Name when names are used
				// as keys.
				dictionary.Add(useNameAsKey ? element.Name : element.UId.ToString(), propertyDictionary);
			}
			return dictionary;
		}
	}

	[DataContract]
	public class EntitySchemaColumn
	{
		public EntitySchemaColumn() { }

		public EntitySchemaColumn(Core.Entities.EntitySchemaColumn column) {
			UId = column.UId;
			Name = column.Name;
			Caption = column.Caption.ToDictionary();
			Description = column.Description.ToDictionary();
			// The plain enum is set first. When the extended data value type feature is on, it is
			// replaced with the extended mapping.
			DataValueType = column.DataValueType.ToEnum();
			if (GlobalAppSettings.FeatureClientEntitySchemaDesignTimeExtendedDataValueType) {
				DataValueType = column.DataValueType.ToExtendedEnum();
			}
			IsInherited = column.IsInherited;
			IsOverride = column.IsOverride;
			ReferenceSchemaUId = column.ReferenceSchemaUId;
			// Any nonzero requirement type counts as required, so clients only learn whether a
			// column is required, not which kind of requirement applies.
			IsRequired = column.RequirementType != 0;
			IsVirtual = column.IsVirtual;
			IsValueCloneable = column.IsValueCloneable;
			IsMultilineText = column.IsMultiLineText;
			IsSimpleLookup = column.IsSimpleLookup;
			IsCascade = column.IsCascade;
			UsageType = column.UsageType;
			// A column without a reference schema gets a null name rather than throwing.
			ReferenceSchemaName = column.ReferenceSchema?.Name;
			IsIndexed = column.IsIndexed;
			IsWeakReference = column.IsWeakReference;
		}
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }
		
		[DataMember(Name = "referenceSchemaName")]
		public string ReferenceSchemaName { get; set; }

		[DataMember(Name = "caption")]
		public Dictionary<string, string> Caption { get; set; }

		[DataMember(Name = "description")]
		public Dictionary<string, string> Description { get; set; }

		[DataMember(Name = "dataValueType")]
		public DataValueType DataValueType { get; set; }

		[DataMember(Name = "isInherited")]
		public bool IsInherited { get; set; }

		[DataMember(Name = "isOverride")]
		public bool IsOverride { get; set; }

		[DataMember(Name = "referenceSchemaUId")]
		public Guid ReferenceSchemaUId { get; set; }

		[DataMember(Name = "isRequired")]
		public bool IsRequired { get; set; }

		[DataMember(Name = "isVirtual")]
		public bool IsVirtual { get; set; }

		[DataMember(Name = "isValueCloneable")]
		public bool IsValueCloneable { get; set; }

		[DataMember(Name = "isMultilineText")]
		public bool IsMultilineText { get; set; }

		[DataMember(Name = "isSimpleLookup")]
		public bool IsSimpleLookup { get; set; }

		[DataMember(Name = "isCascade")]
		public bool IsCascade { get; set; }

		[DataMember(Name = "usageType")]
		public EntitySchemaColumnUsageType UsageType { get; set; }

		/// <summary>
		/// The constructor does not set Status, so it keeps its default until the caller assigns
		/// it.
		/// </summary>
		[DataMember(Name = "status")]
		public ModificationStatus Status { get; set; }

		[DataMember(Name = "isIndexed")]
		public bool IsIndexed { get; set; }
		
		[DataMember(Name = "isWeakReference")]
		public bool IsWeakReference { get; set; }
	}

	public class EntitySchemaColumns
	{
		[DataMember(Name = "Items")]
		public Dictionary<string, EntitySchemaColumn> Items { get; set; }
	}

	[DataContract]
	public class EntitySchema : BaseSchema
	{
		protected EntitySchema() { }

		/// <summary>
		/// The base constructor runs first and copies the shared schema fields before the entity
		/// specific ones below.
		/// </summary>
		public EntitySchema(Core.Entities.EntitySchema entitySchema): base(entitySchema) {
			IsVirtual = entitySchema.IsVirtual;
			IsDBView = entitySchema.IsDBView;
			IsTrackChangesInDB = entitySchema.IsTrackChangesInDB;
			AdministratedByOperations = entitySchema.AdministratedByOperations;
			AdministratedByColumns = entitySchema.AdministratedByColumns;
			AdministratedByRecords = entitySchema.AdministratedByRecords;
			UseMasterRecordRights =  entitySchema.UseMasterRecordRights;
			MasterRecordSchemaName =  entitySchema.MasterRecordSchemaName;
			ParentUId = entitySchema.ParentSchemaUId;
			// Each key column is optional. When it is absent, the matching UId stays Guid.Empty,
			// which clients must read as none.
			if (entitySchema.PrimaryColumn != null) {
				PrimaryColumnUId = entitySchema.PrimaryColumn.UId;
			}
			if (entitySchema.PrimaryDisplayColumn != null) {
				PrimaryDisplayColumnUId = entitySchema.PrimaryDisplayColumn.UId;
			}
			if (entitySchema.HierarchyColumn != null) {
				HierarchyColumnUId = entitySchema.HierarchyColumn.UId;
			}
			Columns = new EntitySchemaColumns();
			// Select is lazy, so the column contracts are only built when AddRange enumerates them
			// into the new dictionary.
			IEnumerable<KeyValuePair<string, EntitySchemaColumn>> dictionaryChangeEvent =
				entitySchema.Columns.Select(
					n => {
						var column = GetColumn(n);
						return new KeyValuePair<string, EntitySchemaColumn>(column.UId.ToString(), column);
					});
			Columns.Items = new Dictionary<string, EntitySchemaColumn>();
			Columns.Items.AddRange(dictionaryChangeEvent);
		}

		[DataMember(Name = "parentUId")]
		public Guid ParentUId { get; set; }

		[DataMember(Name = "isVirtual")]
		public bool IsVirtual { get; set; }

		[DataMember(Name = "isDBView")]
		public bool IsDBView { get; set; }

		[DataMember(Name = "isTrackChangesInDB")]
		public bool IsTrackChangesInDB { get; set; }

		[DataMember(Name = "administratedByOperations")]
		public bool AdministratedByOperations { get; set; }

		[DataMember(Name = "administratedByColumns")]
		public bool AdministratedByColumns { get; set; }

		[DataMember(Name = "administratedByRecords")]
		public bool AdministratedByRecords { get; set; }

		[DataMember(Name = "useMasterRecordRights")]
		public bool UseMasterRecordRights { get; set; }

		[DataMember(Name = "masterRecordSchemaName")]
		public string MasterRecordSchemaName { get; set; }

		[DataMember(Name = "columns")]
		public EntitySchemaColumns Columns { get; set; }

		[DataMember(Name = "primaryColumnUId")]
		public Guid PrimaryColumnUId { get; set; }

		[DataMember(Name = "primaryDisplayColumnUId")]
		public Guid PrimaryDisplayColumnUId { get; set; }

		[DataMember(Name = "hierarchyColumnUId")]
		public Guid HierarchyColumnUId { get; set; }

		/// <summary>
		/// Wraps one core column in its contract, passing null through as null.
		/// </summary>
		private EntitySchemaColumn GetColumn(Core.Entities.EntitySchemaColumn column) {
			if (column == null) {
				return null;
			}
			return new EntitySchemaColumn(column);
		}
	}

	[DataContract]
	public class ContractProcessUserTaskSchema : BaseSchema
	{
		protected ContractProcessUserTaskSchema() { }

		/// <summary>
		/// Only the base fields are copied; MetaData and Resources stay null until the caller fills
		/// them.
		/// </summary>
		public ContractProcessUserTaskSchema(ProcessUserTaskSchema schema) : base(schema) {}

		[DataMember(Name = "metaData")]
		public string MetaData { get; set; }

		[DataMember(Name = "resources")]
		public Dictionary<string, Dictionary<string, string>> Resources { get; set; }
	}

	/// <summary>
	/// Adds one schema to the designer response fields such as Success and ErrorInfo.
	/// </summary>
	[DataContract]
	public class SchemaResponse<T> : SchemaDesignerResponse where T: BaseSchema {
		[DataMember(Name = "schema")]
		public T Schema { get; set; }
	}

	/// <summary>
	/// The runtime response derives from BaseResponse instead of SchemaDesignerResponse, so it
	/// carries none of the designer specific fields.
	/// </summary>
	[DataContract]
	public class RuntimeSchemaResponse<T> : BaseResponse where T: BaseSchema {
		[DataMember(Name = "schema")]
		public T Schema { get; set; }
	}

	[DataContract]
	public class AllSchemaResponse<T> : SchemaDesignerResponse where T: BaseSchema {
		[DataMember(Name = "schemas")]
		public List<T> Schemas { get; set; }
	}
}
