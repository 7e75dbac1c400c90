/*
 * Builds a minimal BaseInstallerServiceInternal subclass over a temporary root and checks how an
 * uploaded file name becomes a path. A plain name lands in the root's Downloads folder, a name
 * that climbs out with ".." throws ArgumentException, and the log file name is install.log.
 */
namespace Norlelia.Tests.Services
{
	using System;
	using System.IO;
	using System.Runtime.Remoting.Messaging;
	using System.Runtime.Remoting.Proxies;
	using Norlelia.Core;
	using Norlelia.Core.Applications.Packages;
	using Norlelia.Core.Packages;
	using Norlelia.Core.ServiceModelContract.PackageInstaller;
	using Norlelia.IO;
	using Xunit;

	/// <summary>
	/// The installer takes uploaded archives only from its download folder (BaseInstallerServiceInternal).
	/// </summary>
	public class InstallerPathTests
	{
		/// <summary>
		/// A dependency the tested path never calls.
		/// </summary>
		private sealed class Unused<T> : RealProxy
		{
			private Unused() : base(typeof(T)) {
			}

			/// <summary>
			/// Every call on these proxies ends here and throws. If the path checks touched any
			/// dependency other than the directory provider, the test would fail with
			/// NotSupportedException.
			/// </summary>
			public override IMessage Invoke(IMessage msg) {
				throw new NotSupportedException();
			}

			public static T Create() {
				return (T)new Unused<T>().GetTransparentProxy();
			}
		}

		private sealed class Installer : BaseInstallerServiceInternal
		{
			public Installer(string rootDirectory)
				: base(new PackageInstallationDirectoryProvider(rootDirectory), Unused<IPackageInstallFileLogAppender>.Create(),
					Unused<ISecurePathUtilities>.Create(), Unused<IPackageExtractor>.Create(),
					Unused<IPackageStorageFactory>.Create(), Unused<IDirectory>.Create()) {
			}

			public string GetUploadPath(string fileName) {
				return GetFullPathForUploadingFile(fileName);
			}
		}

		[Fact]
		public void ArchiveOutsideTheDownloadFolderIsRefused() {
			string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			var installer = new Installer(root);
			Assert.Equal(Path.Combine(root, "Downloads", "Package.zip"), installer.GetUploadPath("Package.zip"));
			Assert.Throws<ArgumentException>(() => installer.GetUploadPath(Path.Combine("..", "Package.zip")));
			Assert.Equal("install.log", installer.GetLogFileName());
		}
	}
}
