/*
 * Declares a schema for per-contact profile records and the plain entity that uses it.
 * InitializeColumns adds a Contact lookup, an ObjectId Guid, a Key text and binary ObjectData.
 * Every column is built by the virtual CreateColumn, which CreateLookupColumn also calls, so
 * overriding CreateColumn changes all of them. The entity class adds no typed accessors, so its
 * values are reached through the base entity.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysProfileDataSchema

	/// <exclude/>
	public class SysProfileDataSchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysProfileDataSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysProfileDataSchema(SysProfileDataSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// CreateColumn copies UId into each column's CreatedInSchemaUId and
			// ModifiedInSchemaUId at the moment it runs, so the columns carry this value only if
			// it is already set.
			UId = new Guid("{A3251D81-1788-4245-88F1-23AE03E4057B}");
			Name = "SysProfileData";
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Arguments are the name, the referenced schema, the column UId, the value column
			// ContactId and the display column ContactName. Each Guid string goes through new
			// Guid, which throws FormatException on text that is not a Guid.
			Columns.Add(CreateLookupColumn("Contact", "{16BE3651-8FE2-4159-8DD0-A803D4683DD3}", "{70a81519-ab79-435d-a07e-965983f5e2be}", "ContactId", "ContactName"));
			Columns.Add(CreateColumn("ObjectId", "Guid", "{331e3a6b-f690-4685-b2f0-5ddd9b57e644}"));
			Columns.Add(CreateColumn("Key", "Text", "{2fa93972-8e3f-4761-8aac-5cd827de8118}"));
			Columns.Add(CreateColumn("ObjectData", "Binary", "{62cf8a77-9ddb-4fac-80ee-1dc738e34d5d}"));
		}

		protected virtual EntitySchemaColumn CreateColumn(string name, string dataValueTypeName, string uid) {
			// On the right of CreatedInSchemaUId, UId is the schema's own, not the column's just
			// assigned, because object initializer values are read in the enclosing method's
			// scope.
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName(dataValueTypeName)) {
				UId = new Guid(uid),
				Name = name,
				CreatedInSchemaUId = UId,
				ModifiedInSchemaUId = UId,
				CreatedInPackageId = Constants.BasePackageId
			};
		}

		protected virtual EntitySchemaColumn CreateLookupColumn(string name, string referenceSchemaUId, string uid,
				string columnValueName, string displayColumnValueName) {
			// A lookup starts as an ordinary column of type Lookup and only then gets its
			// reference schema, manager name and value column names.
			EntitySchemaColumn column = CreateColumn(name, "Lookup", uid);
			column.ReferenceSchemaUId = new Guid(referenceSchemaUId);
			column.EntitySchemaManagerName = "SystemEntitySchemaManager";
			column.ColumnValueName = columnValueName;
			column.DisplayColumnValueName = displayColumnValueName;
			return column;
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysProfileData(userConnection);
		}

		public override object Clone() {
			return new SysProfileDataSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysProfileData

	/// <summary>
	/// Profile data of a contact: an object of a key, kept per contact and object.
	/// </summary>
	public class SysProfileData : SysBaseEntity
	{

		#region Constructors: Public

		public SysProfileData(UserConnection userConnection)
			: base(userConnection) {
			SchemaName = "SysProfileData";
		}

		public SysProfileData(SysProfileData source)
			: base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysProfileData(this);
		}

		#endregion

	}

	#endregion

}
