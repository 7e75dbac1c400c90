/*
 * Builds the entity schema behind SysAdminUnit. After the base properties and columns are
 * initialized, it sets its own UId, name and parent schema and appends fifteen columns. Each
 * column is made by its own virtual factory method, so a subclass can replace one column without
 * touching the others. Every column records this schema's UId as the schema it was created and
 * modified in, along with the same package id. The schema creates SysAdminUnit entities bound to
 * itself and supports both full and shallow clones.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	#region Class: SysAdminUnitSchema

	/// <summary>
	/// Schema of the users and roles (organisational units) of the application.
	/// </summary>
	public class SysAdminUnitSchema : SysBaseLookupSchema
	{

		#region Constructors: Public

		public SysAdminUnitSchema(Norlelia.Core.Entities.EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysAdminUnitSchema(SysAdminUnitSchema source)
			: base(source) {
		}

		/// <summary>
		/// CloneShallow uses this constructor. What a shallow copy shares with its source is
		/// decided in the base copy constructor.
		/// </summary>
		public SysAdminUnitSchema(SysAdminUnitSchema source, bool isShallowClone)
			: base(source, isShallowClone) {
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			// The base initialization runs first, so the UId, name and parent UId set below win
			// over its values.
			base.InitializeProperties();
			// Every column factory below repeats this UId in CreatedInSchemaUId and
			// ModifiedInSchemaUId. If this value changes, each of them has to change with it.
			UId = new Guid("{84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C}");
			Name = "SysAdminUnit";
			ParentSchemaUId = new Guid("{DD293514-679A-43a5-B682-34F087AF1178}");
		}

		protected override void InitializeColumns() {
			// The base columns come first. The order of the Add calls below sets the order of the
			// new columns in the collection.
			base.InitializeColumns();
			// ParentRoleId is a plain Guid column, not a lookup to another admin unit.
			Columns.Add(CreateParentRoleIdColumn());
			Columns.Add(CreateIsDirectoryEntryColumn());
			Columns.Add(CreateUserPasswordColumn());
			Columns.Add(CreateActiveColumn());
			Columns.Add(CreateLoggedInColumn());
			Columns.Add(CreateSysAdminUnitTypeValueColumn());
			Columns.Add(CreateTimeZoneIdColumn());
			Columns.Add(CreateSysCultureIdColumn());
			Columns.Add(CreateDateTimeFormatIdColumn());
			Columns.Add(CreateSourceControlLoginColumn());
			Columns.Add(CreateSourceControlPasswordColumn());
			Columns.Add(CreatePasswordExpireDateColumn());
			// Unlike the other columns added here, ConnectionType has no typed property on
			// SysAdminUnit.
			Columns.Add(CreateConnectionTypeColumn());
			Columns.Add(CreateForceChangePasswordColumn());
			Columns.Add(CreateContactColumn());
		}

		/// <summary>
		/// Each factory gets its data value type by name from DataValueTypeManager and gives the
		/// column a fixed UId, with this schema as its creating and modifying schema. Overriding
		/// one factory replaces only that column.
		/// </summary>
		protected virtual EntitySchemaColumn CreateParentRoleIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{58f75bd8-5bcf-52e9-81ed-24c54061481f}"),
				Name = "ParentRoleId",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateIsDirectoryEntryColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Boolean")) {
				UId = new Guid("{2dad7135-5dc8-53eb-98a9-8a614caa2c9f}"),
				Name = "IsDirectoryEntry",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// This is a Text column, and ValidateAdminUnitNamePassword reads its value as a password
		/// hash.
		/// </summary>
		protected virtual EntitySchemaColumn CreateUserPasswordColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{b150af37-3160-5530-874f-0a5b0674bfd8}"),
				Name = "UserPassword",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// ValidateAdminUnitNamePassword reads this column after the password check, and a false
		/// value gives UserIsNotActive.
		/// </summary>
		protected virtual EntitySchemaColumn CreateActiveColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Boolean")) {
				UId = new Guid("{8176877d-a8c5-5303-b5f2-85364accc208}"),
				Name = "Active",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateLoggedInColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Boolean")) {
				UId = new Guid("{196b7a51-2184-55eb-8a3a-d883c578112f}"),
				Name = "LoggedIn",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// An integer column that SysAdminUnit casts to and from SysAdminUnitType.
		/// </summary>
		protected virtual EntitySchemaColumn CreateSysAdminUnitTypeValueColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Integer")) {
				UId = new Guid("{7f67646e-e7bf-55f3-a874-1afff9186fd8}"),
				Name = "SysAdminUnitTypeValue",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// The time zone id is kept as short text, not as a lookup.
		/// </summary>
		protected virtual EntitySchemaColumn CreateTimeZoneIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("ShortText")) {
				UId = new Guid("{e95c6599-0a66-5239-b019-fd6868b7acaf}"),
				Name = "TimeZoneId",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// The culture and date format ids are plain Guid columns that carry no reference schema,
		/// unlike Contact.
		/// </summary>
		protected virtual EntitySchemaColumn CreateSysCultureIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{2b70f6a3-ce5e-5481-9293-545f8893fafb}"),
				Name = "SysCultureId",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateDateTimeFormatIdColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Guid")) {
				UId = new Guid("{3271002c-dfe4-5727-911a-22fe1e2d6277}"),
				Name = "DateTimeFormatId",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// The source control login and password use long Text, while TimeZoneId uses ShortText.
		/// </summary>
		protected virtual EntitySchemaColumn CreateSourceControlLoginColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{6de9ce01-dab0-5387-89e5-c4c9b8302f6e}"),
				Name = "SourceControlLogin",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateSourceControlPasswordColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Text")) {
				UId = new Guid("{eb56f7f7-38d2-5a6b-8610-dde9f9e6f481}"),
				Name = "SourceControlPassword",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreatePasswordExpireDateColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("DateTime")) {
				UId = new Guid("{63b043a1-be09-5e67-aa5f-baf66ac4c96e}"),
				Name = "PasswordExpireDate",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateConnectionTypeColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Integer")) {
				UId = new Guid("{cefb4aec-4f5b-5f02-974b-d3e85a388805}"),
				Name = "ConnectionType",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		protected virtual EntitySchemaColumn CreateForceChangePasswordColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Boolean")) {
				UId = new Guid("{c3ff3fff-5620-51c2-9d4f-974595d9434f}"),
				Name = "ForceChangePassword",
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		/// <summary>
		/// This is the only lookup column in this schema. It references a schema resolved by the
		/// system entity schema manager, and it is the only column here marked as a weak reference.
		/// </summary>
		protected virtual EntitySchemaColumn CreateContactColumn() {
			return new EntitySchemaColumn(this, DataValueTypeManager.GetInstanceByName("Lookup")) {
				ReferenceSchemaUId = new Guid("{16BE3651-8FE2-4159-8DD0-A803D4683DD3}"),
				EntitySchemaManagerName = "SystemEntitySchemaManager",
				UId = new Guid("{e72ded99-15eb-5f31-ac8d-d62ceca3363e}"),
				Name = "Contact",
				IsWeakReference = true,
				CreatedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				ModifiedInSchemaUId = new Guid("84F44B9A-4BC3-4CBF-A1A8-CEC02C1C029C"),
				CreatedInPackageId = new Guid("66e9e705-64b4-4dda-925e-d1e05a389eb6")
			};
		}

		#endregion

		#region Methods: Public

		public override Norlelia.Core.Entities.Entity CreateEntity(UserConnection userConnection) {
			// This binds the new entity to this schema instance. SysAdminOperationSchema and
			// SysBaseFolderSchema, by contrast, only construct the entity.
			return new SysAdminUnit(userConnection) { Schema = this };
		}

		/// <summary>
		/// A full clone goes through the one-argument copy constructor. CloneShallow below passes
		/// isShallowClone as true to the two-argument one.
		/// </summary>
		public override object Clone() {
			return new SysAdminUnitSchema(this);
		}

		public override Norlelia.Core.Entities.EntitySchema CloneShallow() {
			return new SysAdminUnitSchema(this, true);
		}

		#endregion

	}

	#endregion

}
