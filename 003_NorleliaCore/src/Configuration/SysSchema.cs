namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysSchema

	/// <summary>
	/// A schema of a package: its row in SysSchema with the meta data.
	/// </summary>
	public class SysSchema : SysBasePackageElement
	{

		#region Constructors: Public

		public SysSchema(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysSchema";
			// A core schema: found by the system entity schema manager, not among the schemas of the packages.
			EntitySchemaManagerName = "SystemEntitySchemaManager";
		}

		public SysSchema(SysSchema source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		public string ManagerName {
			get {
				return GetTypedColumnValue<string>("ManagerName");
			}
			set {
				SetColumnValue("ManagerName", value);
			}
		}

		public System.Guid ParentId {
			get {
				return GetTypedColumnValue<System.Guid>("ParentId");
			}
			set {
				SetColumnValue("ParentId", value);
			}
		}

		public bool ExtendParent {
			get {
				return GetTypedColumnValue<bool>("ExtendParent");
			}
			set {
				SetColumnValue("ExtendParent", value);
			}
		}

		public bool IncludeDependenciesSource {
			get {
				return GetTypedColumnValue<bool>("IncludeDependenciesSource");
			}
			set {
				SetColumnValue("IncludeDependenciesSource", value);
			}
		}

		public byte[] MetaData {
			get {
				return GetBytesValue("MetaData");
			}
			set {
				SetBytesValue("MetaData", value);
			}
		}

		public string Checksum {
			get {
				return GetTypedColumnValue<string>("Checksum");
			}
			set {
				SetColumnValue("Checksum", value);
			}
		}

		/// <summary>
		/// Caption of the schema.
		/// </summary>
		public string Caption {
			get {
				return GetTypedColumnValue<string>("Caption");
			}
			set {
				SetColumnValue("Caption", value);
			}
		}

		/// <summary>
		/// Description of the schema.
		/// </summary>
		public string Description {
			get {
				return GetTypedColumnValue<string>("Description");
			}
			set {
				SetColumnValue("Description", value);
			}
		}

		/// <summary>
		/// Whether the schema may not be extended (read from its meta data, not stored in the row).
		/// </summary>
		public bool DenyExtending {
			get;
			set;
		}

		/// <summary>
		/// Culture of the localizable values written with the schema.
		/// </summary>
		public Guid LocalizationCultureId {
			get;
			set;
		}

		/// <summary>
		/// Whether the name of the loaded schema was changed.
		/// </summary>
		public bool IsRenamed {
			get {
				return GetIsColumnValueLoaded("Name") &&
					!string.Equals(GetTypedOldColumnValue<string>("Name"), Name, StringComparison.Ordinal);
			}
		}

		/// <summary>
		/// Whether the loaded schema was moved to another package.
		/// </summary>
		public bool IsMoved {
			get {
				return GetIsColumnValueLoaded("SysPackageId") &&
					GetTypedOldColumnValue<Guid>("SysPackageId") != SysPackageId;
			}
		}

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new SysSchema(this);
		}

		#endregion

	}

	#endregion

}
