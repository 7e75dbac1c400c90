namespace Norlelia.Core.Process
{

	/// <summary>
	/// Counts of the instances of a multi-instance process element by outcome.
	/// </summary>
	public class MultiInstanceProcessLogStatistics
	{

		#region Properties: Public

		/// <summary>
		/// Number of instances that completed.
		/// </summary>
		public int CompletedCount { get; set; }

		/// <summary>
		/// Number of instances that failed.
		/// </summary>
		public int FailedCount { get; set; }

		#endregion

	}
}
