/*
 * Lets the design-service client log through the add-in's Logger. Each ILogger call is forwarded
 * with the same message and description, with no filtering or formatting added.
 */
using Norlelia.Reporting.Word.DesignServiceClient;

namespace Norlelia.Tools.MSWordReportDesigner.Common
{
    public class LoggerAdapter : ILogger
    {
        private readonly Logger _logger;

        public LoggerAdapter(Logger logger)
        {
            _logger = logger;
        }

        public void ErrorLog(string message, string description = "")
        {
            _logger.ErrorLog(message, description);
        }

        public void WarningLog(string message, string description = "")
        {
            _logger.WarningLog(message, description);
        }

        public void InformationLog(string message, string description = "")
        {
            _logger.InformationLog(message, description);
        }
    }
}
