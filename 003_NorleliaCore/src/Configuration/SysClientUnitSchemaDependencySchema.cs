/*
 * Builds the entity schema behind SysClientUnitSchemaDependency. After the base initialization it
 * sets its UId, name and parent schema and appends seven columns, one virtual factory each, so a
 * subclass can replace a single column. Every column records this schema's UId as its creating and
 * modifying schema, along with the same package id. None of the columns is a lookup: ids are kept
 * as Guid and names as Text. The schema creates entities bound to itself and supports full and
 * shallow clones.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysClientUnitSchemaDependencySchema

	/// <summary>
	/// Schema of the dependencies of the client unit schemas of the packages.
	/// </summary>
	public class SysClientUnitSchemaDependencySchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysClientUnitSchemaDependencySchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysClientUnitSchemaDependencySchema(SysClientUnitSchemaDependencySchema source)
			: base(source) {
		}

		public SysClientUnitSchemaDependencySchema(SysClientUnitSchemaDependencySchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			// The base properties are set first, and this schema's own values then overwrite them.
			base.InitializeProperties();
			// The column factories below repeat this UId in CreatedInSchemaUId and
			// ModifiedInSchemaUId, so the two have to change together.
			UId = new Guid("{e535f9ed-74ef-4a35-9f6c-e07bacb08404}");
			Name = "SysClientUnitSchemaDependency";
			ParentSchemaUId = new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}");
		}

		protected override void InitializeColumns() {
			// The base columns come first. The seven new columns follow in the order of these
			// calls, matching the properties of SysClientUnitSchemaDependency.
			base.InitializeColumns();
			Columns.Add(CreateSysSchemaIdColumn());
			// This adds a column named UId, which is separate from the schema's own UId property
			// set in InitializeProperties.
			Columns.Add(CreateUIdColumn());
			Columns.Add(CreateNameColumn());
			Columns.Add(CreateCreatedInSchemaUIdColumn());
			Columns.Add(CreateModifiedInSchemaUIdColumn());
			Columns.Add(CreateSchemaUIdColumn());
			Columns.Add(CreateManagerNameColumn());
		}

		/// <summary>
		/// Each factory fetches its data value type by name from DataValueTypeManager and gives the
		/// column a fixed UId. Overriding one factory changes only that column.
		/// </summary>
		protected virtual EntitySchemaColumn CreateSysSchemaIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{da2c39ba-71da-59a9-8d11-9b121d9f4900}"),
				Name = "SysSchemaId",
				CreatedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				ModifiedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateUIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{841aabf6-ed8d-5e73-b152-66b1c5c9c066}"),
				Name = "UId",
				CreatedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				ModifiedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateNameColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{01b138fb-dc35-5587-af5d-ff1ea644b3e6}"),
				Name = "Name",
				CreatedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				ModifiedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateCreatedInSchemaUIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{8fb7f095-1468-5746-b3cf-3fae52d171c4}"),
				Name = "CreatedInSchemaUId",
				CreatedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				ModifiedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateModifiedInSchemaUIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{a2d37ef9-40d0-57e6-94b6-7f4e7ce6a6a7}"),
				Name = "ModifiedInSchemaUId",
				CreatedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				ModifiedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateSchemaUIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{a15d3f9a-970d-5e7d-ba83-f5b87d3b3e18}"),
				Name = "SchemaUId",
				CreatedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				ModifiedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// Like Name, this uses Text rather than ShortText.
		/// </summary>
		protected virtual EntitySchemaColumn CreateManagerNameColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{d019d433-d4db-51a7-9420-b8bc67ee083e}"),
				Name = "ManagerName",
				CreatedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				ModifiedInSchemaUId = new Guid("e535f9ed-74ef-4a35-9f6c-e07bacb08404"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			// This sets Schema to this instance on the new entity, as SysAdminUnitSchema does.
			return new SysClientUnitSchemaDependency(userConnection) { Schema = this };
		}

		public override object Clone() {
			return new SysClientUnitSchemaDependencySchema(this);
		}

		/// <summary>
		/// Clone copies through the one-argument constructor, while CloneShallow passes
		/// isShallowClone as true to the two-argument one.
		/// </summary>
		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			return new SysClientUnitSchemaDependencySchema(this, true);
		}

		#endregion

	}

	#endregion

}
