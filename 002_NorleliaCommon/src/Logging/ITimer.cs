namespace Norlelia.Common.Logging
{
	using System;

	#region Interface: ITimer

	/// <summary>
	/// A timer whose schedule can be changed.
	/// </summary>
	public interface ITimer : IDisposable
	{

		/// <summary>
		/// Changes the start time and the interval of the timer.
		/// </summary>
		/// <returns>True when the timer was changed.</returns>
		bool Change(TimeSpan dueTime, TimeSpan period);

	}

	#endregion

}
