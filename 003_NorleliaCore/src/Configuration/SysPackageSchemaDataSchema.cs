/*
 * Defines the "SysPackageSchemaData" schema on top of SysBasePackageElementSchema. It adds a
 * lookup to SysSchema, an integer InstallType, binary Data and FilterData, a NeedInstall flag and
 * an unlimited-text LastError. Its UId is the one that the lookups in SysPackageDataLczSchema and
 * SysPackageSchemaDataColumnSchema point to. CreateEntity hands the new entity this schema
 * instance directly.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysPackageSchemaDataSchema

	/// <exclude/>
	public class SysPackageSchemaDataSchema : SysBasePackageElementSchema
	{

		#region Constructors: Public

		public SysPackageSchemaDataSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysPackageSchemaDataSchema(SysPackageSchemaDataSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			// Lookup columns in two other schemas refer to this exact GUID, so changing it means
			// changing those literals too.
			UId = new Guid("4cec7385-4a1c-47df-89f4-97cde394e167");
			Name = "SysPackageSchemaData";
			ParentSchemaUId = new Guid("{BF346BE1-475D-4330-84FD-BEA156AC7783}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// The lookup's id and display values are named "SysSchemaId" and "SysSchemaName", and
			// its columns are resolved through "SystemEntitySchemaManager".
			EntitySchemaColumn sysSchemaColumn = CreateColumn("SysSchema", "Lookup", "{63824dd8-9e4a-4acc-bf60-d65b06d42580}");
			sysSchemaColumn.ReferenceSchemaUId = new Guid("{6C7394DB-06FF-4050-91EF-8278E21DCE15}");
			sysSchemaColumn.EntitySchemaManagerName = "SystemEntitySchemaManager";
			sysSchemaColumn.ColumnValueName = "SysSchemaId";
			sysSchemaColumn.DisplayColumnValueName = "SysSchemaName";
			Columns.Add(sysSchemaColumn);
			Columns.Add(CreateColumn("InstallType", "Integer", "{3ecf0cbd-11a6-4cca-acbd-02b4728966be}"));
			Columns.Add(CreateColumn("Data", "Binary", "{714157c0-34c4-4955-b642-3b09b2664121}"));
			Columns.Add(CreateColumn("FilterData", "Binary", "{bc9b8744-dfda-446f-833f-8717f7565155}"));
			Columns.Add(CreateColumn("NeedInstall", "Boolean", "{2e893766-dcff-4bf2-b76c-40228763598d}"));
			Columns.Add(CreateColumn("LastError", "MaxSizeText", "{7e5bd4b3-05d8-4810-a7cc-aca778f8c739}"));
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
			// Setting Schema to this instance means an entity made from a clone works against that
			// clone, not another copy.
			return new SysPackageSchemaData(userConnection) { Schema = this };
		}

		public override object Clone() {
			return new SysPackageSchemaDataSchema(this);
		}

		#endregion

	}

	#endregion

}
