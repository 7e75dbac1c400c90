using System;
using System.IO;

namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	/// <summary>
	/// Provides methods to register file target for logger.
	/// </summary>
	internal interface IPackageInstallFileLogAppender
	{
		/// <summary>
		/// Registers file target for logger.
		/// </summary>
		/// <param name="filePath">File path.</param>
		IDisposable Register(string filePath);
	}
}
