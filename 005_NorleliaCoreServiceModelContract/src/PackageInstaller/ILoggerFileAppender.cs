using System.IO;

namespace Norlelia.Core.ServiceModelContract.PackageInstaller
{
	/// <summary>
	/// Provides methods to append dedicated file to a logger.
	/// </summary>
	public interface ILoggerFileAppender
	{
		/// <summary>
		/// Appends file to a logger.
		/// </summary>
		/// <param name="filePath">File path.</param>
		void AppendFile(string filePath);

		/// <summary>
		/// Removes file from a logger.
		/// </summary>
		void RemoveFile();
	}
}
