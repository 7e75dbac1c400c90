namespace Norlelia.Core.Packages
{
	using System;
	using System.IO;
	using System.IO.Compression;
	using System.Linq;
	using System.Text;

	#region Class: CompressionUtilities

	/// <summary>
	/// Packs a package folder into one gzip archive (&lt;folder&gt;.gz) and unpacks it.
	/// </summary>
	/// <remarks>
	/// The gzip stream holds the files of the folder one after another, each as: the length of its
	/// path (Int32), the path in UTF-8 with '/' separators and the folder name first, the length of
	/// its content (Int64) and the content.
	/// </remarks>
	public static class CompressionUtilities
	{

		#region Constants: Private

		private const char PathSeparator = '/';

		#endregion

		#region Methods: Private

		private static string GetArchivePath(string directoryPath) {
			return directoryPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + ".gz";
		}

		private static string ToEntryPath(string basePath, string filePath) {
			return filePath.Substring(basePath.Length).TrimStart(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar)
				.Replace(Path.DirectorySeparatorChar, PathSeparator).Replace(Path.AltDirectorySeparatorChar, PathSeparator);
		}

		/// <summary>
		/// Reads count bytes; false when the stream ends before the first one (end of archive).
		/// </summary>
		private static bool ReadExactly(Stream stream, byte[] buffer, int count) {
			int offset = 0;
			while (offset < count) {
				int read = stream.Read(buffer, offset, count - offset);
				if (read == 0) {
					if (offset == 0) {
						return false;
					}
					throw new InvalidDataException("Unexpected end of package archive.");
				}
				offset += read;
			}
			return true;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Packs the folder into &lt;folder&gt;.gz beside it, replacing an archive already there.
		/// </summary>
		/// <param name="directoryPath">Package folder.</param>
		/// <param name="deleteDirectory">Deletes the folder once packed.</param>
		/// <returns>Path of the archive.</returns>
		public static string ZipDirectory(string directoryPath, bool deleteDirectory) {
			var directory = new DirectoryInfo(directoryPath);
			string basePath = directory.Parent == null ? directory.FullName : directory.Parent.FullName;
			string archivePath = GetArchivePath(directory.FullName);
			using (var fileStream = new FileStream(archivePath, FileMode.Create, FileAccess.Write)) {
				using (var gzipStream = new GZipStream(fileStream, CompressionMode.Compress)) {
					using (var writer = new BinaryWriter(gzipStream, Encoding.UTF8)) {
						foreach (FileInfo file in directory.GetFiles("*", SearchOption.AllDirectories)
								.OrderBy(item => item.FullName, StringComparer.Ordinal)) {
							byte[] pathBytes = Encoding.UTF8.GetBytes(ToEntryPath(basePath, file.FullName));
							writer.Write(pathBytes.Length);
							writer.Write(pathBytes);
							writer.Write(file.Length);
							using (FileStream content = file.OpenRead()) {
								content.CopyTo(gzipStream);
							}
						}
					}
				}
			}
			if (deleteDirectory) {
				directory.Delete(true);
			}
			return archivePath;
		}

		/// <summary>
		/// Unpacks the archive into the folder that holds it.
		/// </summary>
		/// <param name="archivePath">Package archive (.gz).</param>
		/// <param name="deleteArchive">Deletes the archive once unpacked.</param>
		/// <exception cref="InvalidDataException">The file is no package archive.</exception>
		public static void UnzipDirectory(string archivePath, bool deleteArchive) {
			string targetPath = Path.GetDirectoryName(Path.GetFullPath(archivePath));
			using (var fileStream = new FileStream(archivePath, FileMode.Open, FileAccess.Read, FileShare.Read)) {
				using (var gzipStream = new GZipStream(fileStream, CompressionMode.Decompress)) {
					var lengthBuffer = new byte[8];
					var buffer = new byte[81920];
					while (ReadExactly(gzipStream, lengthBuffer, 4)) {
						int pathLength = BitConverter.ToInt32(lengthBuffer, 0);
						if (pathLength <= 0) {
							throw new InvalidDataException("Package archive is damaged.");
						}
						var pathBytes = new byte[pathLength];
						if (!ReadExactly(gzipStream, pathBytes, pathLength) || !ReadExactly(gzipStream, lengthBuffer, 8)) {
							throw new InvalidDataException("Unexpected end of package archive.");
						}
						string entryPath = Encoding.UTF8.GetString(pathBytes).Replace(PathSeparator, Path.DirectorySeparatorChar);
						string filePath = Path.Combine(targetPath, entryPath);
						long length = BitConverter.ToInt64(lengthBuffer, 0);
						Directory.CreateDirectory(Path.GetDirectoryName(filePath));
						using (var output = new FileStream(filePath, FileMode.Create, FileAccess.Write)) {
							while (length > 0) {
								int count = gzipStream.Read(buffer, 0, (int)Math.Min(buffer.Length, length));
								if (count == 0) {
									throw new InvalidDataException("Unexpected end of package archive.");
								}
								output.Write(buffer, 0, count);
								length -= count;
							}
						}
					}
				}
			}
			if (deleteArchive) {
				File.Delete(archivePath);
			}
		}

		#endregion

	}

	#endregion
}
