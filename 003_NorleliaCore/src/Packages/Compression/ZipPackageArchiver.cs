/*
 * Zips a whole directory into one archive file after rejecting null or empty paths.
 * ZipFile.CreateFromDirectory throws IOException if the archive already exists.
 */
using System.IO.Compression;
using Norlelia.Common;
using Norlelia.IO;

namespace Norlelia.Core.Packages.Compression
{
	internal class ZipPackageArchiver : IPackageArchiver
	{
		public void Compress(string sourceDirectory, string archiveName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(sourceDirectory, nameof(sourceDirectory));
			ValidateUtilities.CheckArgumentNullOrEmpty(archiveName, nameof(archiveName));
			ZipFile.CreateFromDirectory(sourceDirectory, archiveName);
		}
	}
}
