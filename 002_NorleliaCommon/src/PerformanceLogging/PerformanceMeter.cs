/*
 * Times operations with one Stopwatch that is started and stopped around each Measurement call
 * without being reset. ElapsedTime is therefore the total across calls until Reset is called.
 */
using System;
using System.Diagnostics;

namespace Norlelia.Common.PerformanceLogging
{
	internal class PerformanceMeter: IPerformanceMeter
	{

		#region Fields: Private

		private readonly Stopwatch _stopwatch = new Stopwatch();

		#endregion

		#region Properties: Public

		public TimeSpan ElapsedTime {
			get {
				return _stopwatch.Elapsed;
			}
		}

		#endregion

		#region Methods: Public

		public TResult Measurement<TResult>(Func<TResult> operation) {
			var result = default(TResult);
			Measurement(() => result = operation());
			return result;
		}

		public void Measurement(Action operation) {
			_stopwatch.Start();
			try {
				operation();
			} finally {
				// Stopping in finally keeps a throwing operation from leaving the stopwatch
				// running.
				_stopwatch.Stop();
			}
		}

		public void Reset() {
			_stopwatch.Reset();
		}
		#endregion
	}
}
