/*
 * Defines the SysSchemaUserProperty entity schema and its typed entity, which store name-value
 * text pairs attached to a schema record through a SysSchema lookup. The schema class builds
 * itself through overridable hooks that set its identity, the Name primary display column, the
 * Value and SysSchema columns, and a unique index over SysSchema and Name, so each schema can hold
 * a given name at most once. CreateEntity ties the schema to the SysSchemaUserProperty entity,
 * whose properties read and write those same columns by name.
 */
namespace Norlelia.Core.Configuration {
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysSchemaUserPropertySchema

	/// <exclude/>
	public class SysSchemaUserPropertySchema : SysBaseEntitySchema {

		public SysSchemaUserPropertySchema(EntitySchemaManager entitySchemaManager) : base(entitySchemaManager) {}

		public SysSchemaUserPropertySchema(SysSchemaUserPropertySchema source) : base(source) {}

		/// <summary>
		/// Passes the shallow flag to the base; CloneShallow calls this overload with true.
		/// </summary>
		public SysSchemaUserPropertySchema(SysSchemaUserPropertySchema schema, bool isShallowClone)
			: base(schema, isShallowClone) {
		}

		#region Methods: Protected

		/// <summary>
		/// Runs after the base defaults, so the fixed UId, Name and ParentSchemaUId set here
		/// replace whatever the base assigned.
		/// </summary>
		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742");
			Name = "SysSchemaUserProperty";
			ParentSchemaUId = new Guid("1bab9dcf-17d5-49f8-9536-8e0064f1dce0");
		}

		/// <summary>
		/// Creates the Name column and makes it the primary display column, so InitializeColumns
		/// can add this same object instead of building a second Name column.
		/// </summary>
		protected override void InitializePrimaryDisplayColumn() {
			base.InitializePrimaryDisplayColumn();
			PrimaryDisplayColumn = CreateNameColumn();
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Adds the display column from InitializePrimaryDisplayColumn, so Name serves as both
			// the display column and a regular column.
			Columns.Add(PrimaryDisplayColumn);
			Columns.Add(CreateValueColumn());
			Columns.Add(CreateSysSchemaColumn());
		}

		protected override void InitializeIndexes() {
			base.InitializeIndexes();
			Indexes.Add(CreateSysSchemaIdNameIndex());
		}

		/// <summary>
		/// Name is required at application level; its UId is the one the second index column
		/// references.
		/// </summary>
		protected virtual EntitySchemaColumn CreateNameColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("d307de72-2886-4583-adae-b9a5be66b6c4"),
				Name = "Name",
				RequirementType = EntitySchemaColumnRequirementType.ApplicationLevel,
				CreatedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				ModifiedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
			};
		}

		/// <summary>
		/// Value is an optional text column with no requirement type set.
		/// </summary>
		protected virtual EntitySchemaColumn CreateValueColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("ee43014f-a1d2-4406-b3a6-987580a32f87"),
				Name = "Value",
				CreatedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				ModifiedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
			};
		}

		/// <summary>
		/// The reference schema is resolved by the SystemEntitySchemaManager; this column's UId is
		/// the one the first index column references, making it the leading key of the unique
		/// index.
		/// </summary>
		protected virtual EntitySchemaColumn CreateSysSchemaColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = new Guid("6c7394db-06ff-4050-91ef-8278e21dce15"),
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("4736d1ff-ae9f-4a5a-be7a-368de70bed50"),
				Name = "SysSchema",
				IsIndexed = true,
				IsCascade = true,
				CreatedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				ModifiedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
			};
		}

		/// <summary>
		/// Builds a unique, non-clustered index whose fixed name is kept because IsAutoName is
		/// false.
		/// </summary>
		protected virtual EntitySchemaIndex CreateSysSchemaIdNameIndex() {
			var entitySchemaIndex = new EntitySchemaIndex() {
				Name = "IXSysSchemaIdNameIndex",
				UId = new Guid("91685eeb-461b-4934-a5f7-e5845b288d43"),
				IsAutoName = false,
				IsClustered = false,
				IsUnique = true,
				CreatedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				ModifiedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
			};
			// ColumnUId matches the SysSchema column created in CreateSysSchemaColumn.
			var entitySchemaIndexColumn1 = new EntitySchemaIndexColumn() {
				UId = new Guid("bb11092f-8949-4357-898d-8a23fc6985bb"),
				ColumnUId = new Guid("4736d1ff-ae9f-4a5a-be7a-368de70bed50"),
				CreatedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				ModifiedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
				OrderDirection = OrderDirectionStrict.NotSpecified,
			};
			// ColumnUId matches the Name column created in CreateNameColumn.
			var entitySchemaIndexColumn2 = new EntitySchemaIndexColumn() {
				UId = new Guid("8e7f3afd-2ea9-49fd-ad2c-646cbb7bd81e"),
				ColumnUId = new Guid("d307de72-2886-4583-adae-b9a5be66b6c4"),
				CreatedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				ModifiedInSchemaUId = new Guid("3a26cd68-96f8-4ca1-a2c7-6c612461f742"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6"),
				OrderDirection = OrderDirectionStrict.NotSpecified,
			};
			// Adds the columns in the order SysSchema, then Name, which sets the key order of the
			// composite index.
			entitySchemaIndex.Columns.AddRange(new EntitySchemaIndexColumn[] {
				entitySchemaIndexColumn1,
				entitySchemaIndexColumn2
			});
			return entitySchemaIndex;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Lets the schema produce typed SysSchemaUserProperty entities for the given connection.
		/// </summary>
		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysSchemaUserProperty(userConnection);
		}

		public override object Clone() {
			return new SysSchemaUserPropertySchema(this);
		}

		/// <summary>
		/// Uses the shallow-copy constructor, unlike Clone, which uses the full copy constructor.
		/// </summary>
		public override EntitySchema CloneShallow() {
			return new SysSchemaUserPropertySchema(this, true);
		}

		#endregion

	}

	#endregion

	#region Class: SysSchemaUserProperty

	/// <summary>
	/// Переопределение пользовательских свойств схем.
	/// </summary>
	public class SysSchemaUserProperty : SysBaseEntity {

		/// <summary>
		/// SchemaName matches the Name set in the schema's InitializeProperties, which links this
		/// entity to that definition.
		/// </summary>
		public SysSchemaUserProperty(UserConnection userConnection) : base(userConnection) {
			SchemaName = "SysSchemaUserProperty";
		}

		public SysSchemaUserProperty(SysSchemaUserProperty source) : base(source) {
		}

		#region Properties: Public

		public string Name {
			get {
				return this.GetTypedColumnValue<string>("Name");
			}
			set {
				SetColumnValue("Name", value);
			}
		}

		public string Value {
			get {
				return this.GetTypedColumnValue<string>("Value");
			}
			set {
				SetColumnValue("Value", value);
			}
		}

		/// <summary>
		/// Only the lookup id is exposed here, with no cached related entity to reset when it
		/// changes.
		/// </summary>
		public Guid SysSchemaId {
			get {
				return this.GetTypedColumnValue<Guid>("SysSchemaId");
			}
			set {
				SetColumnValue("SysSchemaId", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysSchemaUserProperty(this);
		}

		#endregion

	}

	#endregion

}
