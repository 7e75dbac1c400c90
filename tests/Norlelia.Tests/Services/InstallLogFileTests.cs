/*
 * Checks that PackageInstallFileLogAppender writes the InstallZipPackage logger's messages to a
 * file only while the registration returned by Register is not yet disposed. It also checks that
 * registering an empty path throws an ArgumentException or a subclass of it.
 */
namespace Norlelia.Tests.Services
{
	using System;
	using System.IO;
	using NLog;
	using NLog.Config;
	using NLog.Targets;
	using Norlelia.Core.ServiceModelContract.PackageInstaller;
	using Xunit;

	/// <summary>
	/// The installer's session log file: while a file is registered, the messages of the installer's logger are
	/// written to it (PackageInstallFileLogAppender over NLogLoggerFileAppender).
	/// </summary>
	public class InstallLogFileTests
	{
		[Fact]
		public void InstallerMessagesGoToTheRegisteredFileOnly() {
			var configuration = new LoggingConfiguration();
			// A rule for the logger's name keeps Info messages enabled. Its null target drops
			// them, which leaves the registered file as the only place they can show up.
			configuration.AddRule(LogLevel.Info, LogLevel.Fatal, new NullTarget("Null"), "InstallZipPackage");
			LogManager.Configuration = configuration;
			string logPath = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"), "install.log");
			var appender = new PackageInstallFileLogAppender(new NLogLoggerFileAppender());
			Logger logger = LogManager.GetLogger("InstallZipPackage");
			using (appender.Register(logPath)) {
				logger.Info("Extracting packages");
			}
			logger.Info("After the session");
			// Flushing before the file is read pushes any buffered writes to disk.
			LogManager.Flush();
			string log = File.ReadAllText(logPath);
			Assert.Contains("Extracting packages", log);
			Assert.DoesNotContain("After the session", log);
		}

		[Fact]
		public void EmptyLogFilePathIsRefused() {
			var appender = new PackageInstallFileLogAppender(new NLogLoggerFileAppender());
			Assert.ThrowsAny<ArgumentException>(() => appender.Register(string.Empty));
		}
	}
}
