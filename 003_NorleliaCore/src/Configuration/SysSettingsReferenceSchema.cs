/*
 * Links a setting to the entity schemas its values may reference. The schema holds a SysSettings
 * lookup and a ReferenceSchemaUId Guid. The entity exposes both, plus ReferenceSchema, which
 * converts between the stored UId and a schema object by asking the user connection's entity
 * schema manager. The lookup targets the UId that SysSettingsSchema assigns itself, and it is
 * indexed and set to cascade.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysSettingsReferenceSchemaSchema

	/// <exclude/>
	public class SysSettingsReferenceSchemaSchema : SysBaseEntitySchema
	{

		#region Constructors: Public

		public SysSettingsReferenceSchemaSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysSettingsReferenceSchemaSchema(SysSettingsReferenceSchemaSchema source)
			: base(source) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{CB9C80D1-1CD0-4F7A-989C-7E299D57244D}");
			Name = "SysSettingsReferenceSchema";
			ParentSchemaUId = new Guid("{1BAB9DCF-17D5-49F8-9536-8E0064F1DCE0}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// The ReferenceSchemaUId here is the UId of SysSettingsSchema. IsIndexed and IsCascade
			// are set on this column and not on the Guid column below.
			Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = new Guid("{27AEADD6-D508-4572-8061-5B55B667C902}"),
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("{3778275e-febf-48e0-87f4-5e2a42997b62}"),
				Name = "SysSettings",
				IsIndexed = true,
				IsCascade = true,
				CreatedInSchemaUId = UId,
				ModifiedInSchemaUId = UId,
				CreatedInPackageId = Constants.BasePackageId
			});
			// A plain Guid, not a lookup: the referenced schema is kept by its UId and resolved on
			// the entity in ReferenceSchema.
			Columns.Add(new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{6695b137-8bf2-4fd5-a5fe-85610677d7f9}"),
				Name = "ReferenceSchemaUId",
				CreatedInSchemaUId = UId,
				ModifiedInSchemaUId = UId,
				CreatedInPackageId = Constants.BasePackageId
			});
		}

		#endregion

		#region Methods: Public

		public override Entity CreateEntity(UserConnection userConnection) {
			return new SysSettingsReferenceSchema(userConnection);
		}

		public override object Clone() {
			return new SysSettingsReferenceSchemaSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysSettingsReferenceSchema

	/// <summary>
	/// Entity schema that the values of a lookup setting may reference.
	/// </summary>
	public class SysSettingsReferenceSchema : SysBaseEntity
	{

		#region Constructors: Public

		public SysSettingsReferenceSchema(UserConnection userConnection)
			: base(userConnection) {
			SchemaName = "SysSettingsReferenceSchema";
		}

		public SysSettingsReferenceSchema(SysSettingsReferenceSchema source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		public Guid SysSettingsId {
			get {
				return GetTypedColumnValue<Guid>("SysSettingsId");
			}
			set {
				SetColumnValue("SysSettingsId", value);
			}
		}

		public Guid ReferenceSchemaUId {
			get {
				return GetTypedColumnValue<Guid>("ReferenceSchemaUId");
			}
			set {
				SetColumnValue("ReferenceSchemaUId", value);
			}
		}

		/// <summary>
		/// Entity schema of <see cref="ReferenceSchemaUId"/>.
		/// </summary>
		public EntitySchema ReferenceSchema {
			get {
				Guid uid = ReferenceSchemaUId;
				// Guid.Empty stands for no schema and yields null without a lookup; any other
				// value goes to FindInstanceByUId.
				return uid == Guid.Empty ? null : UserConnection.EntitySchemaManager.FindInstanceByUId(uid);
			}
			set {
				// Null is stored as Guid.Empty, so setting null and reading back gives null again;
				// a non-null schema is stored by its UId only.
				ReferenceSchemaUId = value == null ? Guid.Empty : value.UId;
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysSettingsReferenceSchema(this);
		}

		#endregion

	}

	#endregion

}
