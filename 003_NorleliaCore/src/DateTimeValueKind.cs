namespace Norlelia.Core
{

	#region Enum: DateTimeValueKind

	/// <summary>
	/// What part of a date and time value is kept and how its zone is read.
	/// </summary>
	public enum DateTimeValueKind
	{
		/// <summary>
		/// Date and time in no stated zone.
		/// </summary>
		Unspecified,

		/// <summary>
		/// Date and time in UTC.
		/// </summary>
		Utc,

		/// <summary>
		/// Date only.
		/// </summary>
		Date,

		/// <summary>
		/// Time only.
		/// </summary>
		Time,

		/// <summary>
		/// Date and time.
		/// </summary>
		DateTime,

		/// <summary>
		/// Kind not known.
		/// </summary>
		Unknown
	}

	#endregion

}
