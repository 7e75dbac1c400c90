/*
 * Defines the "SysLicPackage" lookup schema and entity: a licensed package with a Key and a
 * PublicKey stored as unlimited text and an Operations column stored as bytes. Besides its own
 * columns, the schema builds a second, virtual schema named SysPackageOperation on its first read.
 * That schema describes each packed operation with Name, SchemaName and Rights, and is cached in a
 * private field for every later read. The entity class reaches the three columns through typed
 * getters and setters by column name. Clone on either class copies through its copy constructor.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#region Class: SysLicPackageSchema

	/// <exclude/>
	public class SysLicPackageSchema : SysBaseLookupSchema
	{

		#region Fields: Private

		/// <summary>
		/// Stays null until SysPackageOperationSchema is first read. After that it holds the single
		/// instance that every later read returns.
		/// </summary>
		private EntitySchema _sysPackageOperationSchema;

		#endregion

		#region Constructors: Public

		public SysLicPackageSchema(EntitySchemaManager entitySchemaManager)
			: base(entitySchemaManager) {
		}

		public SysLicPackageSchema(SysLicPackageSchema source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Schema of the operations of a licensed package (Name, SchemaName, Rights), kept packed in
		/// the package's Operations column; it has no table.
		/// </summary>
		public EntitySchema SysPackageOperationSchema {
			get {
				// The columns on this schema carry only a UId, a Name and a value type. They get
				// none of the created-in stamps that CreateColumn adds to the table's own columns.
				if (_sysPackageOperationSchema == null) {
					var schema = new EntitySchema(EntitySchemaManager) {
						UId = new Guid("{bf5f818c-0264-424b-9d2b-7a5f9d5a7d99}"),
						Name = "SysPackageOperation",
						IsVirtual = true
					};
					schema.Columns.Add(new EntitySchemaColumn(schema, DataValueTypeManager.GetInstanceByName("Text")) {
						UId = new Guid("{2d552d55-0d25-4e03-8a86-793fd5e28e1f}"),
						Name = "Name"
					});
					schema.Columns.Add(new EntitySchemaColumn(schema, DataValueTypeManager.GetInstanceByName("Text")) {
						UId = new Guid("{fa2d94a9-eb2d-4405-8266-8e4a0beb3006}"),
						Name = "SchemaName"
					});
					schema.Columns.Add(new EntitySchemaColumn(schema, DataValueTypeManager.GetInstanceByName("Integer")) {
						UId = new Guid("{d215ffe8-86ec-4c68-875d-8938101e078f}"),
						Name = "Rights"
					});
					// The field is assigned only after all three columns are added. If any step
					// throws, the cache stays null and the next read tries the build again.
					_sysPackageOperationSchema = schema;
				}
				return _sysPackageOperationSchema;
			}
		}

		#endregion

		#region Methods: Protected

		protected override void InitializeProperties() {
			base.InitializeProperties();
			UId = new Guid("{BBA64AD2-FF65-46F4-911D-4068AA0AF48A}");
			Name = "SysLicPackage";
			ParentSchemaUId = new Guid("{DD293514-679A-43a5-B682-34F087AF1178}");
		}

		protected override void InitializeColumns() {
			base.InitializeColumns();
			// "MaxSizeText" gives the key columns no length cap. Operations is kept as raw bytes
			// that the entity passes through unchanged.
			Columns.Add(CreateColumn("Key", "MaxSizeText", "{36d39e94-f34b-4b08-9ccb-f95423a0433a}"));
			Columns.Add(CreateColumn("PublicKey", "MaxSizeText", "{90e92979-c461-43c9-9510-4375b1753861}"));
			Columns.Add(CreateColumn("Operations", "Binary", "{6e15ccbe-a394-4ea3-8aef-8bea272731cb}"));
		}

		/// <summary>
		/// Stamps each column with the schema's current UId, so it relies on InitializeProperties
		/// having run first.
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
			return new SysLicPackage(userConnection);
		}

		public override object Clone() {
			return new SysLicPackageSchema(this);
		}

		#endregion

	}

	#endregion

	#region Class: SysLicPackage

	/// <summary>
	/// Licensed package: its key, public key and the packed list of its operations.
	/// </summary>
	public class SysLicPackage : SysBaseLookup
	{

		#region Constructors: Public

		public SysLicPackage(UserConnection userConnection)
			: base(userConnection) {
			// Must equal the schema's Name "SysLicPackage" so the entity resolves to that schema.
			SchemaName = "SysLicPackage";
		}

		public SysLicPackage(SysLicPackage source)
			: base(source) {
		}

		#endregion

		#region Properties: Public

		public string Key {
			get {
				return GetTypedColumnValue<string>("Key");
			}
			set {
				SetColumnValue("Key", value);
			}
		}

		public string PublicKey {
			get {
				return GetTypedColumnValue<string>("PublicKey");
			}
			set {
				SetColumnValue("PublicKey", value);
			}
		}

		/// <summary>
		/// Returns the stored bytes as they are. Unpacking them into SysPackageOperation rows is
		/// not done here.
		/// </summary>
		public byte[] Operations {
			get {
				return GetTypedColumnValue<byte[]>("Operations");
			}
			set {
				SetColumnValue("Operations", value);
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysLicPackage(this);
		}

		#endregion

	}

	#endregion

}
