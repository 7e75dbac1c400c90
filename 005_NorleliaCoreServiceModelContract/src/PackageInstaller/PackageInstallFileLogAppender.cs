/*
 * Turns an ILoggerFileAppender into a disposable registration. Register attaches the log file and
 * returns this instance, whose Dispose detaches it again, so a using block bounds the time during
 * which log output goes to the file.
 */
namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
    using System;
    using Norlelia.Common;

    internal sealed class PackageInstallFileLogAppender : IPackageInstallFileLogAppender, IDisposable
    {
        private readonly ILoggerFileAppender _loggerFileAppender;

        internal PackageInstallFileLogAppender(ILoggerFileAppender loggerFileAppender) {
            ValidateUtilities.CheckArgumentNull(loggerFileAppender, "loggerFileAppender");
            _loggerFileAppender = loggerFileAppender;
        }

        public IDisposable Register(string filePath) {
            ValidateUtilities.CheckArgumentNullOrEmpty(filePath, "filePath");
            _loggerFileAppender.AppendFile(filePath);
            return this;
        }

        public void Dispose() {
            _loggerFileAppender.RemoveFile();
        }
    }
}
