/*
 * Carries entity schema edits from the designer contract onto an EntitySchema instance and saves
 * them. ApplyChanges changes the parent when it differs, copies the schema flags and rights
 * settings, adds, updates or removes columns according to each column's status, and then resolves
 * the primary, display and hierarchy columns by UId. A validation action rejects names that are
 * too long for schemas that do not extend a parent. Saving runs the base save, attaches default
 * process parts through PrepareSchemaProcess, and then saves again through the manager with the
 * system user connection. CreateExtendedSchema builds a new schema that extends an existing one
 * with the same name.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.Extensions;
	using DataValueType = Norlelia.Core.DataValueType;
	using EntitySchema = Norlelia.Core.Entities.EntitySchema;
	using EntitySchemaColumn = Norlelia.Core.Entities.EntitySchemaColumn;

	/// <summary>
	/// Provides methods for working with entity schema designer.
	/// </summary>
	public class EntitySchemaDesigner : BaseSchemaDesigner<DataContract.EntitySchema>
	{

		/// <summary>
		/// Cached UId of the "SysImage" schema; empty means not yet found.
		/// </summary>
		private Guid _imageLookupReferenceSchemaUId = Guid.Empty;

		public EntitySchemaDesigner(UserConnection userConnection) : base(userConnection) {}

		protected override ISchemaManager SchemaManager => UserConnection.EntitySchemaManager;

		/// <summary>
		/// Looks up "SysImage" on first use and caches its UId. If the schema is missing, the value
		/// stays empty and the lookup is retried on every get.
		/// </summary>
		protected Guid ImageLookupReferenceSchemaUId {
			get {
				if (_imageLookupReferenceSchemaUId.IsEmpty() && SchemaManager != null) {
					var existsScheme = SchemaManager.GetItemByName("SysImage");
					if (existsScheme != null) {
						_imageLookupReferenceSchemaUId = existsScheme.UId;
					}
				}
				return _imageLookupReferenceSchemaUId;
			}
		}

		#region Methods: Private

		/// <summary>
		/// When the feature flag is off, an existing column keeps its data value type and only new
		/// columns get the requested type.
		/// </summary>
		private void ApplyExistingColumnDataValueType(EntitySchemaColumn column,
				DataContract.EntitySchemaColumn columnConfig) {
			if (!GlobalAppSettings.FeatureChangeExistingColumnDataValueTypeFromSectionWizard) {
				return;
			}
			column.DataValueType = columnConfig.DataValueType.ToDataValueType(UserConnection);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Creates a schema with the same name as the existing one under the contract's UId and
		/// package, flagged to extend its parent. The existing schema is loaded from metadata for
		/// that package and assigned as parent, and its design copy is dropped from session data
		/// before the design resources are re-initialised against the new parent.
		/// </summary>
		protected override ISchemaManagerItem CreateExtendedSchema(DataContract.EntitySchema schema) {
			string schemaName = schema.Name;
			Guid schemaUId = schema.UId;
			Guid schemaPackageUId = schema.PackageUId;
			var manager = (EntitySchemaManager)SchemaManager;
			var originalSchema = SchemaManager.FindItemByName(schemaName) as ISchemaManagerItem;
			ISchemaManagerItem schemaManagerItem = SchemaManager.CreateSchema(schemaName, null, UserConnection, schemaUId, true);
			schemaManagerItem.PackageUId = schemaPackageUId;
			schemaManagerItem.ExtendParent = true;
			EntitySchema parentSchema = manager.GetInstanceFromMetaData(originalSchema.UId, UserConnection,
				schemaPackageUId, schemaUId);
			manager.RemoveDesignedItemFromSessionData(UserConnection, originalSchema.UId);
			if (schemaManagerItem.Instance is EntitySchema extendedSchema) {
				extendedSchema.ExtendParent = true;
				extendedSchema.AssignParentSchema(parentSchema);
				manager.ReInitializeDesignResources(extendedSchema, extendedSchema.ParentSchemaUId, schema.PackageUId,
					UserConnection);
			}
			return schemaManagerItem;
		}

		protected override Guid GetParentUId(DataContract.EntitySchema schema) {
			return schema.ParentUId;
		}

		/// <summary>
		/// Order matters: the base save runs first, then the default process parts are attached,
		/// then the instance is put into session data and saved through the manager with the system
		/// user connection.
		/// </summary>
		protected override void SaveSchema(DataContract.EntitySchema schema, ISchemaManagerItem managerItem) {
			base.SaveSchema(schema, managerItem);
			PrepareSchemaProcess(schema, managerItem);
			SchemaManager.SaveDesignedItemInSessionData(SystemUserConnection, managerItem.Instance as MetaSchema,
				managerItem.UId);
			var manager = (EntitySchemaManager)SchemaManager;
			manager.SaveSchema(managerItem.UId, false, SystemUserConnection, false, false);
		}

		/// <summary>
		/// A parent change always resets the parent to DefSchema first. An empty ParentUId
		/// therefore leaves the default parent, while a non-empty one loads that schema from
		/// metadata for the contract's package, drops its session copy and re-initialises design
		/// resources.
		/// </summary>
		protected override void ApplyChanges(DataContract.EntitySchema schema, ISchemaManagerItem managerItem) {
			base.ApplyChanges(schema, managerItem);
			var manager = (EntitySchemaManager)SchemaManager;
			var entitySchema = (EntitySchema)managerItem.Instance;
			Guid parentUId = GetParentUId(schema);
			if (parentUId != entitySchema.ParentSchemaUId) {
				EntitySchema parentSchema = manager.DefSchema;
				entitySchema.AssignParentSchema(parentSchema);
				if (!parentUId.IsEmpty()) {
					parentSchema = new EntitySchema(manager.FindInstanceFromMetaDataByPackageUId(parentUId,
						schema.PackageUId, UserConnection));
					manager.RemoveDesignedItemFromSessionData(UserConnection, parentUId);
					entitySchema.AssignParentSchema(parentSchema);
					manager.ReInitializeDesignResources(entitySchema, entitySchema.ParentSchemaUId,
						schema.PackageUId, UserConnection);
				}
			}
			entitySchema.IsVirtual = schema.IsVirtual;
			entitySchema.IsDBView = schema.IsDBView;
			entitySchema.IsTrackChangesInDB = schema.IsTrackChangesInDB;
			// Admin rights:
			// - entity
			entitySchema.AdministratedByRecords = schema.AdministratedByRecords;
			// - operations
			entitySchema.AdministratedByOperations = schema.AdministratedByOperations;
			// - columns
			entitySchema.AdministratedByColumns = schema.AdministratedByColumns;
			// Master Record
			entitySchema.UseMasterRecordRights = schema.UseMasterRecordRights;
			entitySchema.MasterRecordSchemaName = schema.MasterRecordSchemaName;
			// Columns are saved before the primary, display and hierarchy columns are looked up,
			// so a newly added column can be chosen for any of them.
			DataContract.EntitySchemaColumns columns = schema.Columns;
			if (columns != null && columns.Items != null) {
				foreach (var keyValuePair in columns.Items) {
					SaveColumn(managerItem.Instance as EntitySchema, keyValuePair.Value);
				}
			}
			entitySchema.PrimaryColumn = entitySchema.Columns.FindByUId(schema.PrimaryColumnUId);
			entitySchema.PrimaryDisplayColumn = entitySchema.Columns.FindByUId(schema.PrimaryDisplayColumnUId);
			// - hierarchy column
			entitySchema.HierarchyColumn = entitySchema.Columns.FindByUId(schema.HierarchyColumnUId);
		}

		/// <summary>
		/// Throws InvalidNameException only when the schema does not extend a parent and its name
		/// exceeds the limit. For example, with a limit of 30, a 31-character name fails and a
		/// 30-character name passes.
		/// </summary>
		protected override List<SchemaValidationAction> GetValidationActions() {
			return new List<SchemaValidationAction> {
				(schema) => {
					string schemaName = schema.Name;
					LocalizableString caption = schema.Caption.ToLocalizableString();
					int maxEntitySchemaNameLength = GetMaxEntitySchemaNameLength();
					var messagePattern = new LocalizableString("Norlelia.Core", "EntitySchema.Exception.LongSchemaName");
					string message = string.Format((string)messagePattern, schemaName, caption, maxEntitySchemaNameLength);
					if (!schema.ExtendParent && schemaName.Length > maxEntitySchemaNameLength) {
						throw new InvalidNameException(string.Format(message, schemaName, maxEntitySchemaNameLength));
					}
				}
			};
		}

		/// <summary>
		/// Virtual so derived designers can supply a different name length limit.
		/// </summary>
		protected virtual int GetMaxEntitySchemaNameLength() {
			return UserConnection.MaxEntitySchemaNameLength;
		}

		/// <summary>
		/// A process-based schema gets a fresh events process on every save, with a new UId, the
		/// default embedded schema as parent and the name plus "EventsProcess", so "Account" gives
		/// "AccountEventsProcess". The three type checks are independent, so an instance matching
		/// more than one receives each setup.
		/// </summary>
		protected virtual void PrepareSchemaProcess(DataContract.EntitySchema schema, ISchemaManagerItem managerItem) {
			if (managerItem.Instance is ProcessBasedSchema processSchema) {
				EmbeddedProcessSchema defaultProcessSchema = processSchema.ProcessSchemaManager.DefEmbeddedProcessSchema;
				processSchema.EventsProcessSchema = new EmbeddedProcessSchema(defaultProcessSchema) {
					UId = Guid.NewGuid(),
					OwnerSchema = processSchema,
					Name = $"{processSchema.Name}EventsProcess",
					ParentSchema = defaultProcessSchema,
					Caption = new LocalizableString(processSchema.ProcessSchemaManager.ItemCaption)
				};
			}
			if (managerItem.Instance is ProcessSchema eventProcessSchema) {
				UserConnection.ProcessSchemaManager.BuildDefEventHandlerSchemaProperties(eventProcessSchema,
				new DesignModeEventDescriptor());
			}
			if (managerItem.Instance is ProcessUserTaskSchema userTaskProcessSchema) {
				UserConnection.ProcessUserTaskSchemaManager.AddDefaultMethods(userTaskProcessSchema);
			}
		}

		/// <summary>
		/// Finds the column by UId and then by name. If neither matches, a column is added with the
		/// requested type and takes the contract UId only when that UId is not empty. Inherited
		/// columns receive only caption, usage, requirement, cloning, reference and index settings,
		/// while name, description and the virtual, multiline, simple-lookup and cascade flags stay
		/// as inherited.
		/// </summary>
		protected virtual void ApplyColumnChanges(EntitySchema schema, DataContract.EntitySchemaColumn columnConfig) {
			EntitySchemaColumn column = schema.Columns.FindByUId(columnConfig.UId) ?? schema.Columns.FindByName(columnConfig.Name);
			DataValueType columnDataValueType = columnConfig.DataValueType.ToDataValueType(UserConnection);
			if (column == null) {
				column = schema.AddColumn(columnDataValueType.Name);
				if (columnConfig.UId.IsNotEmpty()) {
					column.UId = columnConfig.UId;
				}
			} else {
				ApplyExistingColumnDataValueType(column, columnConfig);
			}
			column.IsSerializedFromMetaData = true;
			column.UsageType = columnConfig.UsageType;
			column.Caption = columnConfig.Caption.ToLocalizableString();
			column.IsValueCloneable = columnConfig.IsValueCloneable;
			// A required column is enforced at application level; otherwise it has no requirement.
			column.RequirementType = columnConfig.IsRequired
				? EntitySchemaColumnRequirementType.ApplicationLevel
				: EntitySchemaColumnRequirementType.None;
			if (!column.IsInherited) {
				column.Name = columnConfig.Name;
				column.Description = columnConfig.Description.ToLocalizableString();
				column.IsVirtual = columnConfig.IsVirtual;
				column.IsMultiLineText = columnConfig.IsMultilineText;
				column.IsSimpleLookup = columnConfig.IsSimpleLookup;
				column.IsCascade = columnConfig.IsCascade;
			}
			if (column.DataValueType.IsLookup) {
				column.IsIndexed = true;
				// Image lookups always reference the SysImage schema, whatever reference the
				// contract carries.
				column.ReferenceSchemaUId = column.DataValueType.Name == "ImageLookup"
					? ImageLookupReferenceSchemaUId
					: columnConfig.ReferenceSchemaUId;
			}
			column.IsWeakReference = columnConfig.IsWeakReference;
			column.IsIndexed = columnConfig.IsIndexed;
		}

		/// <summary>
		/// A column that cannot be found is ignored, and an inherited column is kept, because only
		/// the parent schema can remove it.
		/// </summary>
		protected virtual void RemoveColumn(EntitySchema schema, DataContract.EntitySchemaColumn columnConfig) {
			var column = schema.Columns.FindByUId(columnConfig.UId) ?? schema.Columns.FindByName(columnConfig.Name);
			if (column == null) {
				return;
			}
			if (!column.IsInherited) {
				schema.Columns.Remove(column);
			}
		}

		/// <summary>
		/// Saves a column in the schema instance.
		/// </summary>
		/// <param name="schema">The schema.</param>
		/// <param name="columnConfig">The column configuration.</param>
		protected virtual void SaveColumn(EntitySchema schema, DataContract.EntitySchemaColumn columnConfig) {
			// Columns with any other status are left untouched.
			switch (columnConfig.Status) {
				case ModificationStatus.New:
				case ModificationStatus.Updated:
					ApplyColumnChanges(schema, columnConfig);
					break;
				case ModificationStatus.Removed:
					RemoveColumn(schema, columnConfig);
					break;
			}
		}

		#endregion
	}
}
