/*
 * Defines the "SysPackageDataLcz" schema and entity, which hold one culture's localized binary
 * Data for one package schema data element. InitializeColumns adds two lookup columns, to
 * SysPackageSchemaData and to SysCulture, plus the Data column. CreateLookupColumn builds on
 * CreateColumn, so lookups receive the same created-in and package stamps as plain columns. The
 * entity class has no typed properties, so its columns are reached by name through the base class.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysPackageDataLczSchema

	/// <exclude/>
	public class SysPackageDataLczSchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysPackageDataLczSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysPackageDataLczSchema(SysPackageDataLczSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{5844a220-f33e-4758-bbce-0c66444ca76d}");
			Name = "SysPackageDataLcz";
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// The referenced UId "4cec7385-…" is the UId that SysPackageSchemaDataSchema assigns
			// to itself. If that schema's UId changes, this literal must change with it.
			Columns.Add(CreateLookupColumn("SysPackageSchemaData", "{4cec7385-4a1c-47df-89f4-97cde394e167}", "{8006a56b-3be4-4724-92c8-549bb43d73c8}", "SysPackageSchemaDataId", "SysPackageSchemaDataName"));
			Columns.Add(CreateLookupColumn("SysCulture", "{FFC193E1-04BC-472B-BDC0-3333D1DF84E4}", "{e5da722f-8dcc-42cb-8706-53252d1fda4f}", "SysCultureId", "SysCultureName"));
			Columns.Add(CreateColumn("Data", "Binary", "{549abb8d-cb01-496d-811e-acb5fae404c6}"));
		}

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
		/// First builds a "Lookup" column through CreateColumn, then attaches the referenced
		/// schema, the manager name "SystemEntitySchemaManager" and the names of its id and display
		/// values. For example, the SysCulture call produces ColumnValueName "SysCultureId" and
		/// DisplayColumnValueName "SysCultureName".
		/// </summary>
		protected virtual EntitySchemaColumn CreateLookupColumn(string name, string referenceSchemaUId, string uid,
				string columnValueName, string displayColumnValueName) {
			EntitySchemaColumn column = CreateColumn(name, "Lookup", uid);
			// `new Guid` accepts the GUID with or without braces. The braced SysCulture id and an
			// unbraced id therefore parse the same way.
			column.ReferenceSchemaUId = new Guid(referenceSchemaUId);
			column.EntitySchemaManagerName = "SystemEntitySchemaManager";
			column.ColumnValueName = columnValueName;
			column.DisplayColumnValueName = displayColumnValueName;
			return column;
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysPackageDataLcz(userConnection);
		}

		public override object Clone() {
			return new SysPackageDataLczSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysPackageDataLcz

	/// <summary>
	/// Localized data of a package schema data element for one culture.
	/// </summary>
	public class SysPackageDataLcz : SysBaseEntity
	{

		#region Constructors: Public

		public SysPackageDataLcz(UserConnection userConnection)
			: base(userConnection) {
			// Must equal the schema's Name "SysPackageDataLcz".
			SchemaName = "SysPackageDataLcz";
		}

		public SysPackageDataLcz(SysPackageDataLcz source)
			: base(source) {
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysPackageDataLcz(this);
		}

		#endregion

	}

	#endregion

}
