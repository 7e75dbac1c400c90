/*
 * Defines the entity for a user or role row in SysAdminUnit. Its typed properties read and write
 * columns by name through the base column store, so each name has to match a column that
 * SysAdminUnitSchema adds. A static method checks a login against the table. The entity is
 * resolved through the system entity schema manager.
 */
namespace Norlelia.Core.Configuration
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysAdminUnit

	/// <summary>
	/// One of the users and roles (organisational units) of the application.
	/// </summary>
	public class SysAdminUnit : SysBaseLookup
	{

		#region Constructors: Public

		public SysAdminUnit(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysAdminUnit";
			// A core schema: found by the system entity schema manager, not among the schemas of the packages.
			EntitySchemaManagerName = "SystemEntitySchemaManager";
		}

		public SysAdminUnit(SysAdminUnit source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		public System.Guid ParentRoleId {
			get {
				return GetTypedColumnValue<System.Guid>("ParentRoleId");
			}
			set {
				SetColumnValue("ParentRoleId", value);
			}
		}

		public bool IsDirectoryEntry {
			get {
				return GetTypedColumnValue<bool>("IsDirectoryEntry");
			}
			set {
				SetColumnValue("IsDirectoryEntry", value);
			}
		}

		/// <summary>
		/// ValidateAdminUnitNamePassword passes this stored value to
		/// PasswordCryptoProvider.Validate as a hash. The entered text is never compared with it
		/// directly.
		/// </summary>
		public string UserPassword {
			get {
				return GetTypedColumnValue<string>("UserPassword");
			}
			set {
				SetColumnValue("UserPassword", value);
			}
		}

		public bool Active {
			get {
				return GetTypedColumnValue<bool>("Active");
			}
			set {
				SetColumnValue("Active", value);
			}
		}

		public bool LoggedIn {
			get {
				return GetTypedColumnValue<bool>("LoggedIn");
			}
			set {
				SetColumnValue("LoggedIn", value);
			}
		}

		/// <summary>
		/// The column is an integer. The getter casts the stored number to SysAdminUnitType and the
		/// setter casts back, so any stored integer becomes an enum value, even one that matches no
		/// declared member.
		/// </summary>
		public SysAdminUnitType SysAdminUnitTypeValue {
			get {
				return (SysAdminUnitType)GetTypedColumnValue<int>("SysAdminUnitTypeValue");
			}
			set {
				SetColumnValue("SysAdminUnitTypeValue", (int)value);
			}
		}

		public string TimeZoneId {
			get {
				return GetTypedColumnValue<string>("TimeZoneId");
			}
			set {
				SetColumnValue("TimeZoneId", value);
			}
		}

		public System.Guid SysCultureId {
			get {
				return GetTypedColumnValue<System.Guid>("SysCultureId");
			}
			set {
				SetColumnValue("SysCultureId", value);
			}
		}

		public System.Guid DateTimeFormatId {
			get {
				return GetTypedColumnValue<System.Guid>("DateTimeFormatId");
			}
			set {
				SetColumnValue("DateTimeFormatId", value);
			}
		}

		public string SourceControlLogin {
			get {
				return GetTypedColumnValue<string>("SourceControlLogin");
			}
			set {
				SetColumnValue("SourceControlLogin", value);
			}
		}

		public string SourceControlPassword {
			get {
				return GetTypedColumnValue<string>("SourceControlPassword");
			}
			set {
				SetColumnValue("SourceControlPassword", value);
			}
		}

		public System.DateTime PasswordExpireDate {
			get {
				return GetTypedColumnValue<System.DateTime>("PasswordExpireDate");
			}
			set {
				SetColumnValue("PasswordExpireDate", value);
			}
		}

		public bool ForceChangePassword {
			get {
				return GetTypedColumnValue<bool>("ForceChangePassword");
			}
			set {
				SetColumnValue("ForceChangePassword", value);
			}
		}

		public System.Guid ContactId {
			get {
				return GetTypedColumnValue<System.Guid>("ContactId");
			}
			set {
				SetColumnValue("ContactId", value);
			}
		}

		public string ContactName {
			get {
				return GetTypedColumnValue<string>("ContactName");
			}
			set {
				SetColumnValue("ContactName", value);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Checks the name and password of a user against SysAdminUnit; on success <paramref name="userName"/>
		/// becomes the name as stored.
		/// </summary>
		public static ValidateResultType ValidateAdminUnitNamePassword(UserConnection userConnection,
				ref string userName, string userPassword) {
			// Both sides are upper-cased, so the name lookup ignores letter case. The name goes in
			// as a parameter, not as SQL text.
			var select = new Select(userConnection)
				.Column("Name").Column("UserPassword").Column("Active")
				.From("SysAdminUnit")
				.Where(Func.Upper("Name")).IsEqual(Func.Upper(Column.Parameter(userName))) as Select;
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				using (System.Data.IDataReader reader = select.ExecuteReader(dbExecutor)) {
					// Only the first row returned is checked. An unknown name gives the same
					// result as a wrong password, so the caller cannot tell the two cases apart.
					if (!reader.Read()) {
						return ValidateResultType.InvalidNameOrPassword;
					}
					string passwordHash = reader.GetColumnValue<string>("UserPassword");
					if (!PasswordCryptoProvider.Validate(userPassword, passwordHash)) {
						return ValidateResultType.InvalidNameOrPassword;
					}
					// Activity is checked only after the password matches, so UserIsNotActive
					// comes back only for a correct password.
					if (!reader.GetColumnValue<bool>("Active")) {
						return ValidateResultType.UserIsNotActive;
					}
					// The caller's name is replaced with the stored spelling. For example, "admin"
					// typed for a stored "Admin" comes back as "Admin". On every failure path the
					// name is left unchanged.
					userName = reader.GetColumnValue<string>("Name");
				}
			}
			return ValidateResultType.Ok;
		}

		public override object Clone() {
			return new SysAdminUnit(this);
		}

		#endregion

	}

	#endregion

}
