namespace Norlelia.Core.Configuration
{
	using System;
	using System.Globalization;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	#region Class: SysUserInfo

	/// <summary>
	/// Information on the user of a connection, read at login.
	/// </summary>
	public class SysUserInfo : SysAdminUnit
	{

		#region Fields: Private

		private CultureInfo _culture;

		#endregion

		#region Constructors: Public

		public SysUserInfo(UserConnection userConnection) : base(userConnection)
		{
			SchemaName = "SysUserInfo";
			// A core schema: found by the system entity schema manager, not among the schemas of the packages.
			EntitySchemaManagerName = "SystemEntitySchemaManager";
		}

		public SysUserInfo(SysUserInfo source) : base(source)
		{
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Kind of the connection of the user.
		/// </summary>
		public UserType ConnectionType {
			get {
				return (UserType)GetTypedColumnValue<int>("ConnectionType");
			}
			set {
				SetColumnValue("ConnectionType", (int)value);
			}
		}

		/// <summary>
		/// Name of the culture of the user.
		/// </summary>
		public string SysCultureName {
			get {
				return GetTypedColumnValue<string>("SysCultureName");
			}
		}

		/// <summary>
		/// Culture of the user; the culture of the thread where the user has none.
		/// </summary>
		public CultureInfo Culture {
			get {
				if (_culture == null) {
					string cultureName = SysCultureName;
					_culture = string.IsNullOrEmpty(cultureName)
						? CultureInfo.CurrentCulture
						: CultureInfo.GetCultureInfo(cultureName);
				}
				return _culture;
			}
		}

		/// <summary>
		/// Time zone of the user; UTC where the user has none or it is unknown here.
		/// </summary>
		public TimeZoneInfo TimeZone {
			get {
				string timeZoneId = TimeZoneId;
				if (string.IsNullOrEmpty(timeZoneId)) {
					return TimeZoneInfo.Utc;
				}
				try {
					return TimeZoneInfo.FindSystemTimeZoneById(timeZoneId);
				} catch (TimeZoneNotFoundException) {
					return TimeZoneInfo.Utc;
				}
			}
		}

		/// <summary>
		/// Address the user connected from.
		/// </summary>
		public string ClientIP {
			get {
				return GetTypedColumnValue<string>("ClientIP");
			}
		}

		/// <summary>
		/// Code of the date and time format of the user.
		/// </summary>
		public string DateTimeFormatCode {
			get {
				return GetTypedColumnValue<string>("DateTimeFormatCode");
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the current date and time in the time zone of the user.
		/// </summary>
		public DateTime GetCurrentDateTime() {
			return TimeZoneInfo.ConvertTimeFromUtc(DateTime.UtcNow, TimeZone);
		}

		public override object Clone() {
			return new SysUserInfo(this);
		}

		#endregion

	}

	#endregion

}
