/*
 * Builds the shared base schema of the entity hierarchy: the Id primary column plus the CreatedOn,
 * CreatedBy, ModifiedOn and ModifiedBy audit columns, each with a system default. The work happens
 * in overrides of EntitySchema's initialization hooks. Each Initialize*Column override calls base
 * and then stores a newly created column in the matching property, and InitializeColumns adds
 * those five properties to Columns. Column definitions sit in virtual Create* methods, so a
 * derived schema can replace one column without rewriting a hook. CreateEntity pairs the schema
 * with SysBaseEntity, and the three constructors serve new, full-clone and shallow-clone
 * instances.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysBaseEntitySchema

	/// <exclude/>
	[Norlelia.Core.Entities.IsVirtual]
	public class SysBaseEntitySchema : Norlelia.Core.Entities.EntitySchema
	{

		#region Constructors: Public

		public SysBaseEntitySchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysBaseEntitySchema(Norlelia.Core.Entities.EntitySchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		public SysBaseEntitySchema(SysBaseEntitySchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Identity values come from Constants rather than literals; derived schemas later
		/// overwrite UId, Name and ParentSchemaUId but leave CreatedInPackageId as set here unless
		/// they assign it themselves.
		/// </summary>
		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId;
			Name = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaName;
			ParentSchemaUId = Norlelia.Core.Entities.EntitySchema.BaseSchemaUId;
			CreatedInPackageId = Norlelia.Core.Configuration.Constants.BasePackageId;
		}

		protected override void InitializePrimaryColumn() {
			base.InitializePrimaryColumn();
			// The assignment comes after base, so this column replaces anything the base hook set;
			// the four audit hooks below follow the same rule.
			PrimaryColumn = CreateIdColumn();
		}

		protected override void InitializeCreatedOnColumn() {
			base.InitializeCreatedOnColumn();
			CreatedOnColumn = CreateCreatedOnColumn();
		}

		protected override void InitializeCreatedByColumn() {
			base.InitializeCreatedByColumn();
			CreatedByColumn = CreateCreatedByColumn();
		}

		protected override void InitializeModifiedOnColumn() {
			base.InitializeModifiedOnColumn();
			ModifiedOnColumn = CreateModifiedOnColumn();
		}

		protected override void InitializeModifiedByColumn() {
			base.InitializeModifiedByColumn();
			ModifiedByColumn = CreateModifiedByColumn();
		}

		protected override void InitializeColumns() {
			// Adds whatever the five properties hold at this moment, so it depends on the
			// Initialize*Column hooks having run before it; derived InitializeColumns overrides
			// call this first, which puts these five ahead of their own columns.
			base.InitializeColumns();			
			Columns.Add(PrimaryColumn);
			Columns.Add(CreatedOnColumn);
			Columns.Add(CreatedByColumn);
			Columns.Add(ModifiedOnColumn);
			Columns.Add(ModifiedByColumn);
		}

		protected virtual EntitySchemaColumn CreateIdColumn() {
			// Guid primary column whose default comes from the system value named AutoGuid;
			// SysEmptySchema's Id uses SequentialGuid instead.
			EntitySchemaColumn entitySchemaColumn = new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{AE0E45CA-C495-4FE7-A39D-3AB7278E1617}"),
				Name = "Id",
				UsageType = Norlelia.Core.Entities.EntitySchemaColumnUsageType.Advanced,
				CreatedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				ModifiedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				CreatedInPackageId = Norlelia.Core.Configuration.Constants.BasePackageId,
				DefValue = new Norlelia.Core.Entities.EntitySchemaColumnDef {
					Source = Norlelia.Core.Entities.EntitySchemaColumnDefSource.SystemValue,
					ValueSource = SystemValueManager.GetInstanceByName("AutoGuid"),
				},
			};
			return entitySchemaColumn;
		}

		protected virtual EntitySchemaColumn CreateCreatedOnColumn() {
			// CreatedOn and ModifiedOn both take their default from the CurrentDateTime system
			// value and differ only in UId and Name.
			EntitySchemaColumn entitySchemaColumn = new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("DateTime")) {
				UId = new Guid("{E80190A5-03B2-4095-90F7-A193A960ADEE}"),
				Name = "CreatedOn",
				UsageType = Norlelia.Core.Entities.EntitySchemaColumnUsageType.Advanced,
				CreatedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				ModifiedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				CreatedInPackageId = Norlelia.Core.Configuration.Constants.BasePackageId,
				DefValue = new Norlelia.Core.Entities.EntitySchemaColumnDef {
					Source = Norlelia.Core.Entities.EntitySchemaColumnDefSource.SystemValue,
					ValueSource = SystemValueManager.GetInstanceByName("CurrentDateTime"),
				},
			};
			return entitySchemaColumn;
		}

		protected virtual EntitySchemaColumn CreateCreatedByColumn() {
			// Its ReferenceSchemaUId equals ContactSchema's UId, which is why SysBaseEntity casts
			// this lookup to Contact. The default comes from the CurrentUserContact system value,
			// and the column is indexed, a weak reference, and flagged with IsValueCloneable
			// false.
			EntitySchemaColumn entitySchemaColumn = new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = new Guid("{16BE3651-8FE2-4159-8DD0-A803D4683DD3}"),
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("{EBF6BB93-8AA6-4A01-900D-C6EA67AFFE21}"),
				Name = "CreatedBy",
				IsValueCloneable = false,
				IsWeakReference = true,
				UsageType = Norlelia.Core.Entities.EntitySchemaColumnUsageType.Advanced,
				CreatedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				ModifiedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				CreatedInPackageId = Norlelia.Core.Configuration.Constants.BasePackageId,
				IsIndexed = true,
				DefValue = new Norlelia.Core.Entities.EntitySchemaColumnDef {
					Source = Norlelia.Core.Entities.EntitySchemaColumnDefSource.SystemValue,
					ValueSource = SystemValueManager.GetInstanceByName("CurrentUserContact"),
				},
			};
			return entitySchemaColumn;
		}

		protected virtual EntitySchemaColumn CreateModifiedOnColumn() {
			EntitySchemaColumn entitySchemaColumn = new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("DateTime")) {
				UId = new Guid("{9928EDEC-4272-425A-93BB-48743FEE4B04}"),
				Name = "ModifiedOn",
				UsageType = Norlelia.Core.Entities.EntitySchemaColumnUsageType.Advanced,
				CreatedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				ModifiedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				CreatedInPackageId = Norlelia.Core.Configuration.Constants.BasePackageId,
				DefValue = new Norlelia.Core.Entities.EntitySchemaColumnDef {
					Source = Norlelia.Core.Entities.EntitySchemaColumnDefSource.SystemValue,
					ValueSource = SystemValueManager.GetInstanceByName("CurrentDateTime"),
				},
			};
			return entitySchemaColumn;
		}

		protected virtual EntitySchemaColumn CreateModifiedByColumn() {
			// Same definition as CreatedBy apart from UId and Name; keep the two in step when
			// changing either.
			EntitySchemaColumn entitySchemaColumn = new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = new Guid("{16BE3651-8FE2-4159-8DD0-A803D4683DD3}"),
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("{3015559E-CBC6-406A-88AF-07F7930BE832}"),
				Name = "ModifiedBy",
				IsValueCloneable = false,
				IsWeakReference = true,
				UsageType = Norlelia.Core.Entities.EntitySchemaColumnUsageType.Advanced,
				CreatedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				ModifiedInSchemaUId = Norlelia.Core.Configuration.Constants.SysBaseEntitySchemaUId,
				CreatedInPackageId = Norlelia.Core.Configuration.Constants.BasePackageId,
				IsIndexed = true,
				DefValue = new Norlelia.Core.Entities.EntitySchemaColumnDef {
					Source = Norlelia.Core.Entities.EntitySchemaColumnDefSource.SystemValue,
					ValueSource = SystemValueManager.GetInstanceByName("CurrentUserContact"),
				},
			};
			return entitySchemaColumn;
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			// Returns a plain SysBaseEntity; the derived schemas override this to return their own
			// entity classes.
			return new SysBaseEntity(userConnection);
		}

		public override object Clone() {
			return new SysBaseEntitySchema(this);
		}

		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			// The true flag selects the base shallow-clone constructor, whereas Clone goes through
			// the copy constructor.
			return new SysBaseEntitySchema(this, true);
		}

		#endregion

	}

	#endregion

}
