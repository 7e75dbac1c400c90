/*
 * Attaches one named NLog file target to the logging rules for the "InstallZipPackage" and
 * "AppInfoSynchronization" logger patterns, points it at a given file, and detaches it again. The
 * target is created once, using the configured "SimplifiedLayout" variable or a fallback
 * date-and-message layout, and it stays in the configuration. Later calls therefore only point its
 * file name at the new path.
 */
namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using NLog;
    using NLog.Layouts;
    using NLog.Targets;

    internal class NLogLoggerFileAppender : ILoggerFileAppender
    {
        private const string InstallZipPackageNLogAppenderName = "SessionInstallZipPackageNLogAppender";
        private const string LayoutVariableName = "SimplifiedLayout";
        private const string FallbackLayout = "${date:format=yyyy-MM-dd HH\\:mm\\:ss,fff} ${message:withException=true}";
        private readonly List<string> _loggerNamePatterns = new List<string>()
        {
            "InstallZipPackage",
            "AppInfoSynchronization"
        };

        private IList<Target> GetLoggingRulesTargetsToModify(string namePattern) {
            // Returns null when no rule has exactly this pattern; callers then skip that pattern.
            return LogManager.Configuration.LoggingRules.FirstOrDefault(f => f.LoggerNamePattern == namePattern)?.Targets;
        }
        public void AppendFile(string filePath) {
            if (LogManager.Configuration.FindTargetByName<FileTarget>(InstallZipPackageNLogAppenderName) is not FileTarget target) {
                if (!LogManager.Configuration.Variables.TryGetValue(LayoutVariableName, out SimpleLayout layout)) {
                    layout = new SimpleLayout(FallbackLayout);
                }
                target = new FileTarget {
                    Name = InstallZipPackageNLogAppenderName,
                    Encoding = Encoding.UTF8,
                    Layout = layout
                };
                LogManager.Configuration.AddTarget(target);
            }

            // The file name is set on every call, so a target that already exists is redirected to
            // the new file.
            target.FileName = filePath;
            _loggerNamePatterns.ForEach(p => {
                GetLoggingRulesTargetsToModify(p)?.Add(target);
            });
            // Needed so that loggers already created pick up the changed rule targets.
            LogManager.ReconfigExistingLoggers();
        }

        public void RemoveFile() {
            var target = LogManager.Configuration.FindTargetByName<FileTarget>(InstallZipPackageNLogAppenderName);
            // Flushing before detaching lets buffered messages reach the file. The target itself
            // stays in the configuration for reuse.
            LogManager.Flush();
            _loggerNamePatterns.ForEach(p => {
                GetLoggingRulesTargetsToModify(p)?.Remove(target);
            });
            LogManager.ReconfigExistingLoggers();
        }
    }
}
