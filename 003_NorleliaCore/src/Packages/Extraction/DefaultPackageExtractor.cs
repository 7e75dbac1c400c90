/*
 * Places a package archive into a prepared folder. A file ending in .gz, or a zip with no .gz
 * entries, counts as a single package and is copied whole. A zip that holds .gz entries is
 * unpacked entry by entry into the folder. Folder creation and copying go through the injected
 * IDirectory and IFile, while zip reading uses System.IO.Compression directly.
 */
namespace Norlelia.Core.Packages.Extraction
{
	using System;
	using System.Globalization;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.IO;
	using IO = System.IO;

	/// <summary>
	/// Represents default package extractor.
	/// </summary>
	internal class DefaultPackageExtractor : IPackageExtractor
	{
		#region Constants: Private

		private const string GzFileExtension = ".gz";

		#endregion

		#region Fields: Private

		private readonly IDirectory _directoryOperations;
		private readonly IFile _fileOperations;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Initializes a new instance of the <see cref="DefaultPackageExtractor"/> class.
		/// </summary>
		/// <param name="directoryOperations">Directory implementation.</param>
		/// <param name="fileOperations">File implementation.</param>
		public DefaultPackageExtractor(IDirectory directoryOperations, IFile fileOperations) {
			ValidateUtilities.CheckArgumentNull(directoryOperations, "directoryOperations");
			ValidateUtilities.CheckArgumentNull(fileOperations, "fileOperations");
			_directoryOperations = directoryOperations;
			_fileOperations = fileOperations;
		}

		#endregion

		#region Methods: Private

		private bool GetIsSinglePackage(string archiveFilePath) {
			// Lowercasing with the invariant culture makes the check case-insensitive, so Pkg.GZ
			// matches as well as pkg.gz.
			Func<string, bool> getIsGzFileExtension = filePath => filePath.ToLower(CultureInfo.InvariantCulture).EndsWith(GzFileExtension);
			if (getIsGzFileExtension(archiveFilePath)) {
				return true;
			}
			// Any path without the .gz ending is opened as a zip, so a file that is not a valid
			// zip makes ZipFile.Open throw here.
			using (ZipArchive archive = ZipFile.Open(archiveFilePath, ZipArchiveMode.Read)) {
				// A zip holding a.gz and readme.txt is not a single package, while one holding
				// only .txt entries is.
				return !archive.Entries.Any(entry => getIsGzFileExtension(entry.Name));
			}
		}

		private void CopyToDestination(string archiveFilePath, string extractPath) {
			// The copy keeps the archive's own file name inside extractPath.
			string fileName = IO.Path.Combine(extractPath, IO.Path.GetFileName(archiveFilePath));
			_fileOperations.Copy(archiveFilePath, fileName);
		}

		private void UnzipToDestination(string archiveFilePath, string extractPath) {
			using (ZipArchive archive = ZipFile.Open(archiveFilePath, ZipArchiveMode.Read)) {
				archive.Entries.ForEach(entry => {
					// Entries with an empty Name are folder entries and are skipped. Only Name,
					// not the full entry path, is used, so nested files land flat in extractPath.
					// A second entry with the same name makes ExtractToFile throw, because this
					// overload does not overwrite.
					if (!string.IsNullOrEmpty(entry.Name)) {
						entry.ExtractToFile(IO.Path.Combine(extractPath, entry.Name));
					}
				});
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Extracts archive to path.
		/// </summary>
		/// <param name="archiveFilePath">Path to archive file.</param>
		/// <param name="extractPath">Extract path.</param>
		public void Extract(string archiveFilePath, string extractPath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(archiveFilePath, "archiveFilePath");
			ValidateUtilities.CheckArgumentNullOrEmpty(extractPath, "extractPath");
			// The folder is prepared before either branch writes into it.
			_directoryOperations.CreateOrReplaceDirectory(extractPath);
			if (GetIsSinglePackage(archiveFilePath)) {
				CopyToDestination(archiveFilePath, extractPath);
			} else {
				UnzipToDestination(archiveFilePath, extractPath);
			}
		}

		#endregion
	}
}
