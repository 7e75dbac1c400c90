/*
 * Decorates an ITimer: each Change and Dispose is first written to the debug log and then passed
 * to the wrapped timer, and its result is returned unchanged.
 */
namespace Norlelia.Common.Logging
{
	using System;
	using global::Common.Logging;

	#region Class: LoggingTimer

	/// <summary>
	/// Passes every call to another timer and writes it to a log.
	/// </summary>
	public class LoggingTimer : ITimer
	{

		#region Fields: Private

		private readonly ITimer _source;
		private readonly ILog _logger;

		#endregion

		#region Constructors: Public

		public LoggingTimer(ITimer source, ILog logger) {
			ValidateUtilities.CheckArgumentNull(source, nameof(source));
			ValidateUtilities.CheckArgumentNull(logger, nameof(logger));
			_source = source;
			_logger = logger;
		}

		#endregion

		#region Methods: Public

		public bool Change(TimeSpan dueTime, TimeSpan period) {
			// The log entry comes before the call, so it is written even when the wrapped timer
			// throws.
			_logger.DebugFormat("Timer changed: due time {0}, period {1}", dueTime, period);
			return _source.Change(dueTime, period);
		}

		public void Dispose() {
			_logger.Debug("Timer disposed");
			_source.Dispose();
		}

		#endregion

	}

	#endregion

}
