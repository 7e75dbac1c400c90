namespace Norlelia.Core
{
	using System;
	using System.Globalization;
	using System.Text;
	using Norlelia.Core.DB;

	#region Class: DateTimeDataValueType

	/// <summary>
	/// Date and time values.
	/// </summary>
	[DesignModeClass(ResourceManager = "Norlelia.Core", UsageType = DesignModeUsageType.None)]
	[IsBaseDBType]
	public class DateTimeDataValueType : DBDataValueType
	{
		#region Constructors: Public

		public DateTimeDataValueType(DataValueTypeManager dataValueTypeManager) : base(dataValueTypeManager) {
			UId = DateTimeDataValueTypeUId;
			Name = "DateTime";
			Caption.SetResourceInfo("Norlelia.Core", "DateTimeDataValueType.Caption", true);
			ValueType = typeof(DateTime);
		}

		#endregion

		#region Properties: Public

		public override string ClientDataValueType {
			get {
				return "Norlelia.DataValueType.DATE_TIME";
			}
		}

		/// <summary>
		/// Gets what part of a date and time value the type keeps.
		/// </summary>
		public virtual DateTimeValueKind Kind {
			get {
				return DateTimeValueKind.DateTime;
			}
		}

		#endregion

		#region Methods: Protected

		protected override DataValueTypeEditor CreateDataValueTypeEditor() {
			return new DataValueTypeEditor("DateTimeEdit", "datetimeedit");
		}

		protected override void InitializeDBData(DBEngine dbEngine) {
			dbEngine.InitializeDataValueDBData(this);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Writes a date and time value as ISO 8601 text. A value without a kind is read as a clock
		/// time of the given zone, a local or UTC value is first converted to that zone; the text
		/// carries the zone's offset. A null value gives null.
		/// </summary>
		public static string Serialize(object value, TimeZoneInfo timeZone) {
			if (value == null) {
				return null;
			}
			DateTime dateTime = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
			if (dateTime.Kind != DateTimeKind.Unspecified) {
				dateTime = DateTime.SpecifyKind(TimeZoneInfo.ConvertTime(dateTime, timeZone), DateTimeKind.Unspecified);
			}
			var dateTimeOffset = new DateTimeOffset(dateTime, timeZone.GetUtcOffset(dateTime));
			return dateTimeOffset.ToString("yyyy-MM-dd'T'HH:mm:ss.fffzzz", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Writes a date and time value as text of the given kind: a date "yyyy-MM-dd", a time
		/// "HH:mm:ss", any other kind as <see cref="Serialize(object, TimeZoneInfo)"/> does. A null value
		/// gives null.
		/// </summary>
		public static string Serialize(object value, DateTimeValueKind valueKind, TimeZoneInfo timeZone) {
			if (value == null) {
				return null;
			}
			DateTime dateTime = Convert.ToDateTime(value, CultureInfo.InvariantCulture);
			switch (valueKind) {
				case DateTimeValueKind.Date:
					return dateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
				case DateTimeValueKind.Time:
					return dateTime.ToString("HH:mm:ss", CultureInfo.InvariantCulture);
				default:
					return Serialize(value, timeZone);
			}
		}

		public override void BuildSqlText(StringBuilder sb, DBEngine dbEngine) {
			dbEngine.BuildDateTimeDataValueTypeSqlText(sb, this);
		}

		#endregion
	}

	#endregion
}
