/*
 * Builds the entity schema for schema content rows: a SysSchemaId Guid, an integer ContentType and
 * a binary Content, added after the base columns. Each column comes from its own virtual factory,
 * so a subclass can replace one column without touching the others. CreateEntity returns a
 * SysSchemaContent bound to this schema instance. Clone and CloneShallow use the two copy
 * constructors, and CloneShallow passes isShallowClone as true.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysSchemaContentSchema

	/// <summary>
	/// Schema of the contents (code, scripts, styles) of the schemas of the packages.
	/// </summary>
	public class SysSchemaContentSchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysSchemaContentSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysSchemaContentSchema(SysSchemaContentSchema source)
			: base(source) {
		}

		/// <summary>
		/// Backs CloneShallow. What a shallow copy shares with its source is decided by the base
		/// constructor.
		/// </summary>
		public SysSchemaContentSchema(SysSchemaContentSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{ac07cfdd-6e32-4bc5-bd87-70cb57d5b85c}");
			Name = "SysSchemaContent";
			// The same parent UId is given to SysSchemaPropertySchema and
			// SysSettingsReferenceSchemaSchema.
			ParentSchemaUId = new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateSysSchemaIdColumn());
			Columns.Add(CreateContentTypeColumn());
			Columns.Add(CreateContentColumn());
		}

		/// <summary>
		/// CreatedInSchemaUId and ModifiedInSchemaUId are literals equal to the UId set in
		/// InitializeProperties, written without braces; Guid parsing accepts both forms. Because
		/// they do not read UId, they hold whether or not InitializeProperties has already run.
		/// </summary>
		protected virtual EntitySchemaColumn CreateSysSchemaIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{864a59ad-06f9-5f24-9b1e-a3ce3cae29dd}"),
				Name = "SysSchemaId",
				CreatedInSchemaUId = new Guid("ac07cfdd-6e32-4bc5-bd87-70cb57d5b85c"),
				ModifiedInSchemaUId = new Guid("ac07cfdd-6e32-4bc5-bd87-70cb57d5b85c"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateContentTypeColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Integer")) {
				UId = new Guid("{a4efae12-a05e-5f7f-9e9d-70cc8e71eaf7}"),
				Name = "ContentType",
				CreatedInSchemaUId = new Guid("ac07cfdd-6e32-4bc5-bd87-70cb57d5b85c"),
				ModifiedInSchemaUId = new Guid("ac07cfdd-6e32-4bc5-bd87-70cb57d5b85c"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateContentColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Binary")) {
				UId = new Guid("{68105c2e-d0fd-56d9-9463-f3d0dc812162}"),
				Name = "Content",
				CreatedInSchemaUId = new Guid("ac07cfdd-6e32-4bc5-bd87-70cb57d5b85c"),
				ModifiedInSchemaUId = new Guid("ac07cfdd-6e32-4bc5-bd87-70cb57d5b85c"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			// The new SysSchemaContent gets this instance as its Schema, alongside the SchemaName
			// and system manager name that its constructor sets.
			return new SysSchemaContent(userConnection) { Schema = this };
		}

		public override object Clone() {
			return new SysSchemaContentSchema(this);
		}

		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			return new SysSchemaContentSchema(this, true);
		}

		#endregion

	}

	#endregion

}
