/*
 * Defines the "SysImage" entity schema and its entity class, which store an image as a Name, a
 * MimeType and a binary Data column. The schema's InitializeProperties and InitializeColumns each
 * call the base first, then set the schema's identity or append the three columns. Every column
 * comes from CreateColumn, which stamps it with this schema's UId as both creating and modifying
 * schema and with the base package. CreateEntity returns a SysImage, and that entity's constructor
 * sets its SchemaName to match the schema's Name.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysImageSchema

	/// <exclude/>
	public class SysImageSchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysImageSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysImageSchema(SysImageSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{93986bfe-2dbd-46bc-9bf9-d03dfefbf3b8}");
			Name = "SysImage";
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateColumn("Name", "Text", "{86f55417-40b4-4507-831c-000d7b1178d4}"));
			Columns.Add(CreateColumn("MimeType", "Text", "{d14a373c-598b-4369-bf7c-bb25d3054f6b}"));
			Columns.Add(CreateColumn("Data", "Binary", "{c778423e-13fb-4332-b586-5b03ed05b449}"));
		}

		/// <summary>
		/// Resolves the data value type by name, so "Text" and "Binary" must be names the
		/// DataValueTypeManager knows. CreatedInSchemaUId and ModifiedInSchemaUId read UId at call
		/// time. They are therefore correct only if UId was set before the columns are built.
		/// </summary>
		protected virtual EntitySchemaColumn CreateColumn(string name, string dataValueTypeName, string uid) {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName(dataValueTypeName)) {
				UId = new Guid(uid),
				Name = name,
				CreatedInSchemaUId = UId,
				ModifiedInSchemaUId = UId,
				CreatedInPackageId = Constants.BasePackageId
			};
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysImage(userConnection);
		}

		public override object Clone() {
			return new SysImageSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysImage

	/// <summary>
	/// Image kept in the database, with its MIME type.
	/// </summary>
	public class SysImage : SysBaseEntity
	{

		#region Constructors: Public

		public SysImage(UserConnection userConnection)
			: base(userConnection) {
			// The schema is resolved by this name, so it must equal the Name assigned in
			// SysImageSchema.InitializeProperties.
			SchemaName = "SysImage";
		}

		public SysImage(SysImage source)
			: base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysImage(this);
		}

		#endregion

	}

	#endregion

}
