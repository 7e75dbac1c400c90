/*
 * Builds the entity schema for extra schema properties: after the base columns it adds a
 * SysSchemaId Guid, a Name text and a Value text of the largest size, each from a virtual factory.
 * CreateEntity returns a SysSchemaProperty bound to this instance, whose typed properties map
 * one-to-one onto these three columns. Clone makes a full copy and CloneShallow a shallow one
 * through the matching constructors.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysSchemaPropertySchema

	/// <summary>
	/// Schema of the extra properties of the schemas of the packages.
	/// </summary>
	public class SysSchemaPropertySchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysSchemaPropertySchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysSchemaPropertySchema(SysSchemaPropertySchema source)
			: base(source) {
		}

		public SysSchemaPropertySchema(SysSchemaPropertySchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// Also used as the literal CreatedInSchemaUId and ModifiedInSchemaUId in all three
			// column factories, so a change here has to be repeated there.
			UId = new Guid("{477e2c73-d48b-4a5d-9a46-d1ee851f1bde}");
			Name = "SysSchemaProperty";
			ParentSchemaUId = new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}");
		}

		/// <summary>
		/// The new columns follow the base ones in the order SysSchemaId, Name, Value.
		/// </summary>
		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateSysSchemaIdColumn());
			Columns.Add(CreateNameColumn());
			Columns.Add(CreateValueColumn());
		}

		protected virtual EntitySchemaColumn CreateSysSchemaIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{0b889646-1b12-59c9-bb54-0e1af46f4ece}"),
				Name = "SysSchemaId",
				CreatedInSchemaUId = new Guid("477e2c73-d48b-4a5d-9a46-d1ee851f1bde"),
				ModifiedInSchemaUId = new Guid("477e2c73-d48b-4a5d-9a46-d1ee851f1bde"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateNameColumn() {
			// Name is a Text column, while Value, built below, uses MaxSizeText, so the value side
			// gets the larger text type.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{5362e650-3e34-5813-a031-c4187095671c}"),
				Name = "Name",
				CreatedInSchemaUId = new Guid("477e2c73-d48b-4a5d-9a46-d1ee851f1bde"),
				ModifiedInSchemaUId = new Guid("477e2c73-d48b-4a5d-9a46-d1ee851f1bde"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateValueColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("MaxSizeText")) {
				UId = new Guid("{02a45334-a344-50f8-b20d-0a912355997c}"),
				Name = "Value",
				CreatedInSchemaUId = new Guid("477e2c73-d48b-4a5d-9a46-d1ee851f1bde"),
				ModifiedInSchemaUId = new Guid("477e2c73-d48b-4a5d-9a46-d1ee851f1bde"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			// Passing Schema = this lets the entity carry any columns a subclass's factory
			// overrides produced, not only the ones defined here.
			return new SysSchemaProperty(userConnection) { Schema = this };
		}

		public override object Clone() {
			return new SysSchemaPropertySchema(this);
		}

		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			return new SysSchemaPropertySchema(this, true);
		}

		#endregion

	}

	#endregion

}
