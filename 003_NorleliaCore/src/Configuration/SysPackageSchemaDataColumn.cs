/*
 * Defines the "SysPackageSchemaDataColumn" schema and entity, each row describing one column of a
 * package schema data element. The row holds a cascading lookup to its SysPackageSchemaData owner,
 * the package schema column's UId, the column name, the data value type's UId, and two flags:
 * IsKey and IsForceUpdate. InitializeColumns builds the lookup inline and everything else through
 * CreateColumn, which stamps each column with this schema's UId and the base package. The entity
 * class exposes every added column through a typed property whose getter and setter pass the
 * column name to the base class.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysPackageSchemaDataColumnSchema

	/// <exclude/>
	public class SysPackageSchemaDataColumnSchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysPackageSchemaDataColumnSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysPackageSchemaDataColumnSchema(SysPackageSchemaDataColumnSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{f40856c3-7dc4-4976-b674-e7f186b14b00}");
			Name = "SysPackageSchemaDataColumn";
			ParentSchemaUId = Constants.SysBaseEntitySchemaUId;
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// Built inline instead of through a lookup helper, so the reference settings below
			// must be set by hand before the column is added.
			EntitySchemaColumn dataColumn = CreateColumn("SysPackageSchemaData", "Lookup",
				"{28a396fb-a585-42e4-9a07-1f30d3d89f67}");
			// This GUID, written without braces, is the same UId that SysPackageSchemaDataSchema
			// sets for itself, so the lookup points at that schema.
			dataColumn.ReferenceSchemaUId = new Guid("4cec7385-4a1c-47df-89f4-97cde394e167");
			dataColumn.EntitySchemaManagerName = "SystemEntitySchemaManager";
			dataColumn.ColumnValueName = "SysPackageSchemaDataId";
			dataColumn.DisplayColumnValueName = "SysPackageSchemaDataName";
			// Among the lookups shown here, only this one is marked IsCascade. The lookups in
			// SysPackageDataLczSchema leave it unset.
			dataColumn.IsCascade = true;
			Columns.Add(dataColumn);
			// PackageSchemaColumnUId and DataValueTypeUId are plain Guid columns, not lookups. No
			// referenced schema or display name is attached to them.
			Columns.Add(CreateColumn("PackageSchemaColumnUId", "Guid", "{ca810eea-11f0-4fa8-afd9-c9d35693f1d6}"));
			Columns.Add(CreateColumn("ColumnName", "Text", "{42cbfd7c-6bfe-46fe-9639-348f108b7002}"));
			Columns.Add(CreateColumn("DataValueTypeUId", "Guid", "{069073ff-699e-405f-9caf-3c4162c5fed0}"));
			Columns.Add(CreateColumn("IsKey", "Boolean", "{a1c8359d-0594-4ec0-a9af-84897f647a20}"));
			Columns.Add(CreateColumn("IsForceUpdate", "Boolean", "{ab08995b-12ee-4bfa-ba6e-bebfde84e9b4}"));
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

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysPackageSchemaDataColumn(userConnection);
		}

		public override object Clone() {
			return new SysPackageSchemaDataColumnSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysPackageSchemaDataColumn

	/// <summary>
	/// Column of the data of a package schema data element: its name and type, and whether it is a
	/// key and is updated when the data is installed.
	/// </summary>
	public class SysPackageSchemaDataColumn : SysBaseEntity
	{

		#region Constructors: Public

		public SysPackageSchemaDataColumn(UserConnection userConnection)
			: base(userConnection) {
			SchemaName = "SysPackageSchemaDataColumn";
		}

		public SysPackageSchemaDataColumn(SysPackageSchemaDataColumn source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The property uses the ColumnValueName "SysPackageSchemaDataId" given to the lookup, not
		/// the column's Name "SysPackageSchemaData".
		/// </summary>
		public Guid SysPackageSchemaDataId {
			get {
				return GetTypedColumnValue<Guid>("SysPackageSchemaDataId");
			}
			set {
				SetColumnValue("SysPackageSchemaDataId", value);
			}
		}

		public Guid PackageSchemaColumnUId {
			get {
				return GetTypedColumnValue<Guid>("PackageSchemaColumnUId");
			}
			set {
				SetColumnValue("PackageSchemaColumnUId", value);
			}
		}

		public string ColumnName {
			get {
				return GetTypedColumnValue<string>("ColumnName");
			}
			set {
				SetColumnValue("ColumnName", value);
			}
		}

		public Guid DataValueTypeUId {
			get {
				return GetTypedColumnValue<Guid>("DataValueTypeUId");
			}
			set {
				SetColumnValue("DataValueTypeUId", value);
			}
		}

		/// <summary>
		/// The getter and setter use the column name "IsKey", which must match the name given in
		/// InitializeColumns.
		/// </summary>
		public bool IsKey {
			get {
				return GetTypedColumnValue<bool>("IsKey");
			}
			set {
				SetColumnValue("IsKey", value);
			}
		}

		public bool IsForceUpdate {
			get {
				return GetTypedColumnValue<bool>("IsForceUpdate");
			}
			set {
				SetColumnValue("IsForceUpdate", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysPackageSchemaDataColumn(this);
		}

		#endregion

	}

	#endregion

}
