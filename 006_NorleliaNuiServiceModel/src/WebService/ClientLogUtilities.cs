/*
 * Writes log messages sent by the client into Common.Logging, under loggers whose names start with
 * "Client".
 */
using Common.Logging;
using Norlelia.Nui.ServiceModel.DataContract;

namespace Norlelia.Nui.ServiceModel.WebService
{
	public static class ClientLogUtilities
	{
		#region Constants: Private

		private static readonly string _logPrefix = "Client";

		#endregion

		#region Fields: Private

		private static readonly ILog _defaultLogger = LogManager.GetLogger(_logPrefix);

		#endregion

		#region Methods: Private

		private static ILog GetLogger(string loggerName) {
			// A blank name falls back to the shared "Client" logger; otherwise the name is
			// appended, e.g. "Grid" gives "Client.Grid".
			if (string.IsNullOrEmpty(loggerName) || string.IsNullOrWhiteSpace(loggerName)) {
				return _defaultLogger;
			}
			return LogManager.GetLogger($"{_logPrefix}.{loggerName}");
		}

		#endregion

		#region Methods: Public

		public static void LogMessage(ClientLoggerDataContract loggerDataContract) {
			ILog logger = GetLogger(loggerDataContract.LoggerName);
			// Message types other than Error, Debugger and Info match no case and are dropped
			// without logging.
			switch (loggerDataContract.MessageType) {
				case ClientLogMessageType.Error:
					logger.Error(loggerDataContract.Message);
					break;
				case ClientLogMessageType.Debugger:
					logger.Debug(loggerDataContract.Message);
					break;
				case ClientLogMessageType.Info:
					logger.Info(loggerDataContract.Message);
					break;
			}
		}

		#endregion
		
	}
}
