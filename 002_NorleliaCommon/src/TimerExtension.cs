/*
 * Wraps a timer in a LoggingTimer that uses the given logger.
 */
namespace Norlelia.Common {

	using Common.Logging;
	using ILog = global::Common.Logging.ILog;

	internal static class TimerExtension {

		internal static ITimer WithLogging(this ITimer source, ILog logger) {
			return new LoggingTimer(source, logger);
		}
	}
}
