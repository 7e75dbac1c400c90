/*
 * Describes the current user's profile as nested contracts: UserInfoResponse wraps one UserInfo,
 * which carries identifiers, names, time zone, session and roles along with two CultureSettings.
 * Each CultureSettings holds number separators and a DateTimeFormat. No member sets
 * EmitDefaultValue, so every key is written even when its value is null or an empty Guid.
 */
using System;
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract
{
	[DataContract]
	public class UserInfo
	{
		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		[DataMember(Name = "contactId")]
		public Guid ContactId { get; set; }

		[DataMember(Name = "contactName")]
		public string ContactName { get; set; }

		[DataMember(Name = "accountId")]
		public Guid AccountId { get; set; }

		[DataMember(Name = "accountName")]
		public string AccountName { get; set; }

		/// <summary>
		/// CultureInfo and DefCultureInfo are separate objects of the same shape and are filled
		/// independently; nothing here links one to the other.
		/// </summary>
		[DataMember(Name = "cultureInfo")]
		public CultureSettings CultureInfo { get; set; }

		[DataMember(Name = "defCultureInfo")]
		public CultureSettings DefCultureInfo { get; set; }

		[DataMember(Name = "isSSP")]
		public bool IsSSP { get; set; }

		[DataMember(Name = "timeZoneId")]
		public string TimeZoneId { get; set; }

		/// <summary>
		/// A double keeps fractional offsets, for example 5.5 for an offset of five hours thirty
		/// minutes, which an integer would cut to 5.
		/// </summary>
		[DataMember(Name = "timeZoneOffsetHours")]
		public double TimeZoneOffsetHours { get; set; }

		[DataMember(Name = "photoId")]
		public Guid PhotoId { get; set; }

		[DataMember(Name = "accessType")]
		public string AccessType { get; set; }

		[DataMember(Name = "dateTimeFormatCode")]
		public string DateTimeFormatCode { get; set; }

		/// <summary>
		/// This firstDayOfWeek is separate from the one inside DateTimeFormat; left unset it is
		/// DayOfWeek.Sunday, the enum's zero value.
		/// </summary>
		[DataMember(Name = "firstDayOfWeek")]
		public DayOfWeek FirstDayOfWeek { get; set; }

		[DataMember(Name = "sessionId")]
		public string SessionId { get; set; }

		/// <summary>
		/// Role identifiers are sent as a plain array; a null array is written as null, not as an
		/// empty list.
		/// </summary>
		[DataMember(Name = "userRoles")]
		public Guid[] UserRoles { get; set; }

		[DataMember(Name = "email")]
		public string Email { get; set; }

	}

	[DataContract]
	public class CultureSettings
	{
		[DataMember(Name = "sysCultureId")]
		public Guid SysCultureId { get; set; }

		[DataMember(Name = "sysCultureName")]
		public string SysCultureName { get; set; }

		[DataMember(Name = "decimalSeparator")]
		public string DecimalSeparator { get; set; }

		[DataMember(Name = "thousandSeparator")]
		public string ThousandSeparator { get; set; }

		[DataMember(Name = "dateTimeFormat")]
		public DateTimeFormat DateTimeFormat { get; set; }

		[DataMember(Name = "isRightToLeft")]
		public bool IsRightToLeft { get; set; }
	}

	[DataContract]
	public class UserInfoResponse : BaseResponse
	{
		[DataMember(Name = "userInfo")]
		public UserInfo UserInfo { get; set; }
	}

	[DataContract]
	public class DateTimeFormat
	{
		[DataMember(Name = "dateSeparator")]
		public string DateSeparator { get; set; }

		[DataMember(Name = "shortDatePattern")]
		public string ShortDatePattern { get; set; }

		[DataMember(Name = "shortTimePattern")]
		public string ShortTimePattern { get; set; }

		[DataMember(Name = "firstDayOfWeek")]
		public DayOfWeek FirstDayOfWeek { get; set; }

		[DataMember(Name = "amDesignator")]
		public string AMDesignator { get; set; }

		[DataMember(Name = "pmDesignator")]
		public string PMDesignator { get; set; }

		[DataMember(Name = "code")]
		public string Code { get; set; }
	}
}
