namespace Norlelia.Core
{
	using System;

	/// <summary>
	/// Provides <see cref="DateTime" /> instance.
	/// </summary>
	public interface IDateTimeProvider
	{

		#region Properties: Public

		/// <summary>
		/// Returns the current Coordinated Universal Time (UTC).
		/// </summary>
		DateTime UtcNow { get; }

		#endregion

		#region Methods: Public
		/// <summary>
		/// Converts a <paramref name="time"/> to a <see cref="DateTime" />.
		/// </summary>
		/// <param name="time">Time elapsing since midnight 0000.</param>
		/// <returns>New object <see cref="DateTime" />.</returns>
		DateTime ToDateTime(TimeSpan time);
		#endregion
	}
}
