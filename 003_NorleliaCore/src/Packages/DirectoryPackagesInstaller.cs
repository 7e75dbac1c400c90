namespace Norlelia.Core.Packages {
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;

	[Obsolete("7.10.0 | Class is not in use and will be removed in upcoming builds")]
	public static class DirectoryPackagesInstaller {
		/// <summary>
		/// Depth-first: each item is added before its children, and basePath stays the data
		/// folder's full path at every level.
		/// </summary>
		private static void FillEntriesRecursive(DirectoryInfo root, ICollection<PackageEntry> entries, string basePath) {
			foreach (FileSystemInfo info in root.GetFileSystemInfos()) {
				entries.Add(ConvertEntry(info, basePath));
				DirectoryInfo diInfo = info as DirectoryInfo;
				if (diInfo != null) {
					FillEntriesRecursive(diInfo, entries, basePath);
				}
			}
		}

		private static Package BuildPackage(string packageDir) {
			// Paths are joined with a literal backslash.
			string versionFile = packageDir + "\\version";
			string controlFile = packageDir + "\\control";

			if (!File.Exists(versionFile)) {
				throw new InvalidOperationException(string.Format(
					"Каталог {0} не содержит информации о пакете (отсутствует файл 'version')", packageDir));
			}

			if (!File.Exists(controlFile)) {
				throw new InvalidOperationException(string.Format(
					"Каталог {0} не содержит информации о пакете (отсутствует файл 'control')", packageDir));
			}

			string[] versionData = File.ReadAllLines(versionFile);

			// The file must have exactly one line; empty and multi-line files are rejected before
			// the value is compared.
			if (versionData.Length != 1) {
				throw new InvalidOperationException(string.Format(
						"Каталог {0} содержит неправильно сформированный пакет (файл 'version' {1} имеет неправильную структуру)",
						packageDir, versionFile));
			}

			if (versionData[0] != "1.0") {
				throw new InvalidOperationException(
					string.Format("Неподдерживаемая версия формата пакета {0}", versionData[0]));
			}

			Package package;
			using (StreamReader reader = new StreamReader(controlFile)) {
				package = PackageUtilities.ReadPackage(reader);
			}

			DirectoryInfo dataFolder = new DirectoryInfo(packageDir + "\\data");
			// Entries are appended to the package that was read from the control file.
			FillEntriesRecursive(dataFolder, package.Entries, dataFolder.FullName);

			return package;
		}

		public static void InstallPackagesFromDirectory(this PackageStorage source, string packagesDir) {
			// Select is lazy, so each package is built just before it is added, and a malformed
			// directory throws after earlier packages are already in storage.
			foreach (Package package in Directory.EnumerateDirectories(packagesDir).Select(BuildPackage)) {
				source.Add(package, true);
			}
		}

		public static PackageEntry ConvertEntry(FileSystemInfo entry, string basePath) {
			if (entry == null) {
				throw new ArgumentNullException("entry");
			}

			if (basePath == null) {
				throw new ArgumentNullException("basePath");
			}

			// The item must lie under basePath so the rest of its path becomes the relative path.
			// For example, basePath C:\p\data and item C:\p\data\a.txt give \a.txt, keeping the
			// leading separator.
			if (!entry.FullName.StartsWith(basePath)) {
				throw new InvalidOperationException();
			}

			FileInfo fileInfo = entry as FileInfo;

			// Anything that is not a FileInfo is marked as a directory and gets Length -1.
			return new PackageEntry() {
				Name = entry.Name,
				RelativePath = entry.FullName.Substring(basePath.Length),
				CreationTimeUtc = entry.CreationTimeUtc,
				LastWriteTimeUtc = entry.LastWriteTimeUtc,
				IsDirectory = fileInfo == null,
				Length = (fileInfo == null) ? -1 : fileInfo.Length
			};
		}

		public static FileSystemInfo ConvertEntry(PackageEntry entry, string basePath) {
			// Joins basePath and the stored relative path with no separator added, since the
			// relative path carries its own leading separator.
			string fullName = basePath + entry.RelativePath;

			if (entry.IsDirectory) {
				return new DirectoryInfo(fullName);
			} else {
				return new FileInfo(fullName);
			}
		}
	}
}
