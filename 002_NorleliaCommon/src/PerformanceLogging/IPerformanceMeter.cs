namespace Norlelia.Common.PerformanceLogging
{
	using System;

	/// <summary>
	/// Measures the speed of the operation
	/// </summary>
	internal interface IPerformanceMeter
	{
		/// <summary>
		/// Elapsed time
		/// </summary>
		TimeSpan ElapsedTime { get; }

		/// <summary>
		/// Measures the speed of the operation
		/// </summary>
		/// <typeparam name="TResult">Result type</typeparam>
		/// <param name="operation">The operation to measure</param>
		/// <returns>Operation result</returns>
		TResult Measurement<TResult>(Func<TResult> operation);

		/// <summary>
		/// Measures the speed of the operation
		/// </summary>
		/// <param name="operation">The operation to measure</param>
		void Measurement(Action operation);

		/// <summary>
		/// Reset measurement results
		/// </summary>
		void Reset();
	}
}
