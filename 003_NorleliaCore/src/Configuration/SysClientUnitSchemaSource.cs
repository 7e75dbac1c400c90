/*
 * Pairs the SysClientUnitSchemaSource entity schema with its entity. The schema adds two lookup
 * columns, one to a schema and one to a culture, plus a Binary body and a Text hash. It builds
 * them through two shared helpers instead of one method per column. The entity ties itself to the
 * schema by name, so each row holds one culture's combined source together with its hash.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysClientUnitSchemaSourceSchema

	/// <exclude/>
	public class SysClientUnitSchemaSourceSchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysClientUnitSchemaSourceSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysClientUnitSchemaSourceSchema(SysClientUnitSchemaSourceSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{44bfe0c6-8ca0-4bf6-a328-f6bcd2245fe9}");
			Name = "SysClientUnitSchemaSource";
			// The parent schema id and the package id come from Constants, not from Guid literals
			// written inline as in the other schemas here.
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			Columns.Add(CreateLookupColumn("SysSchema", "{6C7394DB-06FF-4050-91EF-8278E21DCE15}", "{361b53e8-2534-482c-aa4c-cc2b28717bbf}", "SysSchemaId", "SysSchemaName"));
			Columns.Add(CreateLookupColumn("SysCulture", "{FFC193E1-04BC-472B-BDC0-3333D1DF84E4}", "{0722399f-d863-435f-960d-61dc9a79854c}", "SysCultureId", "SysCultureName"));
			// BodyRaw is Binary in this schema, while CombinedSourceSchemaDataItem carries BodyRaw
			// as a string.
			Columns.Add(CreateColumn("BodyRaw", "Binary", "{c640a582-4697-494e-9f61-3a3120818b98}"));
			Columns.Add(CreateColumn("Hash", "Text", "{7e8bef0c-4f56-46dc-a0d0-4f806416ad44}"));
		}

		/// <summary>
		/// This copies the schema's current UId into both CreatedInSchemaUId and
		/// ModifiedInSchemaUId when it is called. Passing a uid string that is not a valid Guid
		/// makes the Guid constructor throw a FormatException.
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

		/// <summary>
		/// First builds a plain column through CreateColumn with the Lookup type. It then adds the
		/// referenced schema, resolved by the system entity schema manager, and the names of the id
		/// and display values, for example "SysSchemaId" and "SysSchemaName" for the SysSchema
		/// column.
		/// </summary>
		protected virtual EntitySchemaColumn CreateLookupColumn(string name, string referenceSchemaUId, string uid,
				string columnValueName, string displayColumnValueName) {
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
			return new SysClientUnitSchemaSource(userConnection);
		}

		public override object Clone() {
			return new SysClientUnitSchemaSourceSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysClientUnitSchemaSource

	/// <summary>
	/// Combined source of client unit schemas for one culture, with the hash of its body.
	/// </summary>
	public class SysClientUnitSchemaSource : SysBaseEntity
	{

		#region Constructors: Public

		public SysClientUnitSchemaSource(UserConnection userConnection)
			: base(userConnection) {
			SchemaName = "SysClientUnitSchemaSource";
		}

		public SysClientUnitSchemaSource(SysClientUnitSchemaSource source)
			: base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysClientUnitSchemaSource(this);
		}

		#endregion

	}

	#endregion

}
