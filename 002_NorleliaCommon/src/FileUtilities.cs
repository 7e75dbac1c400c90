namespace Norlelia.Common {
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Linq;
	using System.Security.Cryptography;
	using System.Text;
	using System.Text.RegularExpressions;
	using Norlelia.Common.IO;
	using Norlelia.IO;
	using TS = Norlelia.IO;

	#region Class: FileUtilities

	/// <summary>
	/// Утилиты для работы с файлами и директориями.
	/// </summary>
	public static class FileUtilities
	{
		#region Fields: Private

		private static readonly char _dirSeparator = Path.DirectorySeparatorChar;
		private static readonly char[] _pathSeparators = new char[] { _dirSeparator, Path.VolumeSeparatorChar };

		#endregion

		#region Properties: Private

		/// <summary>
		/// One MD5 instance per thread, because a HashAlgorithm instance must not run ComputeHash
		/// from several threads at once.
		/// </summary>
		[ThreadStatic]
		private static MD5 _md5;

		private static MD5 MD5 {
			get {
				// Created lazily on the first use in each thread and reused after that; nothing
				// disposes it.
				return _md5 ?? (_md5 = MD5.Create());
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Reset attributes for all items.
		/// </summary>
		/// <param name="directoryInfo">Search to directory.</param>
		private static void InternalResetAllAttributesForAllItems(TS.IDirectoryInfo directoryInfo) {
			// Children are reset before their parent, so a read-only directory is cleared last.
			foreach (TS.IDirectoryInfo childDirectory in directoryInfo.GetDirectories()) {
				InternalResetAllAttributesForAllItems(childDirectory);
			}
			foreach (TS.IFileInfo fileInfo in directoryInfo.GetFiles()) {
				fileInfo.Attributes = FileAttributes.Normal;
			}
			directoryInfo.Attributes = FileAttributes.Normal;
		}

		/// <summary>
		/// Возвращает список директорий (файлов) не попадающих в фильтр.
		/// </summary>
		/// <param name="paths">Список директорий (файлов).</param>
		/// <param name="filters">Фильтры.</param>
		private static IEnumerable<string> GetFilteredPaths(IEnumerable<string> paths,
				IEnumerable<string> filters) {
			// A null or empty filter list returns the paths unchanged and builds no regexes.
			if (CollectionUtilities.IsNullOrEmpty(filters)) {
				return paths;
			}
			IEnumerable<Regex> regexFilters = CreateRegexFilters(filters);
			// A path is kept only when no filter matches any part of it.
			return paths.Where(path => (!regexFilters.Any(regexFilter => regexFilter.IsMatch(path))));
		}

		/// <summary>
		/// Создает регулярные выражения для фильтров.
		/// </summary>
		/// <param name="filters">Фильтры.</param>
		private static IEnumerable<Regex> CreateRegexFilters(IEnumerable<string> filters) {
			List<Regex> result = new List<Regex>();
			foreach (string filter in filters) {
				// Each filter is escaped literally, and only "*" becomes a wildcard for any run of
				// characters other than the directory separator. The regex is unanchored, so "bin"
				// matches any path that contains "bin". Example on Windows: "obj\*.cs" becomes the
				// pattern obj\\[^\\]*\.cs.
				Regex regexFilter = new Regex(
					Regex.Escape(filter).Replace("\\*", string.Format(@"[^\{0}]*", _dirSeparator)),
					RegexOptions.Singleline);
				result.Add(regexFilter);
			}
			return result;
		}

		private static string MakePath(string[] partsOfPaths, int startIndex, int count) {
			return string.Join(string.Format("{0}", _dirSeparator), partsOfPaths, startIndex,
				count);
		}

		private static bool IsPathRooted(string relativeFilePath) {
			char[] charOfSplit = new[] { _dirSeparator, Path.VolumeSeparatorChar };
			// A path counts as rooted when its first non-empty segment equals the first segment of
			// the application base directory, ignoring case. Example: with base "C:\app\",
			// "c:\data\x.txt" has first segment "c", which matches "C". A rooted path on another
			// drive does not match, so it is treated as relative.
			string[] baseDirParts = AppDomain.CurrentDomain.BaseDirectory.Split(charOfSplit,
				StringSplitOptions.RemoveEmptyEntries);
			string[] relativeFilePathParts = relativeFilePath.Split(charOfSplit,
				StringSplitOptions.RemoveEmptyEntries);
			// An empty path, or one made only of separators, has no segments and gives false.
			return (relativeFilePathParts.Length > 0 && relativeFilePathParts[0].Equals(baseDirParts[0],
				StringComparison.OrdinalIgnoreCase));
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Дополняет имя директории <param name="directoryName"> символом разделения директорий.</param>
		/// </summary>
		/// <param name="directoryName">Имя директории.</param>
		/// <returns>Имя директории дополненное символом разделения директорий.</returns>
		public static string CompleteDirectoryName(string directoryName) {
			if (string.IsNullOrEmpty(directoryName)) {
				throw new ArgumentNullOrEmptyException("directoryName");
			}
			// The separator is added only when it is missing, so repeated calls never produce a
			// double separator.
			if (!directoryName.EndsWith(_dirSeparator.ToString())) {
				return directoryName + _dirSeparator;
			}
			return directoryName;
		}

		/// <summary>
		/// Возвращает имя родительской директории директории <param name="directoryName"> дополненное символом
		/// разделения директорий.</param>
		/// </summary>
		/// <param name="directoryName">Имя директории.</param>
		/// <returns>Имя родительской директории.</returns>
		public static string GetCompleteParentDirectoryName(string directoryName) {
			string result;
			// For rooted paths the last segment is removed. Example: "C:\a\b\" and "C:\a\b" both
			// give "C:\a\".
			if (Path.IsPathRooted(directoryName)) {
				if (directoryName.EndsWith(_dirSeparator.ToString())) {
					result = CompleteDirectoryName(StringUtilities.LeftOfRightmostOf(
						directoryName.TrimEnd(_dirSeparator), _dirSeparator));
				} else {
					result = CompleteDirectoryName(StringUtilities.LeftOfRightmostOf(directoryName,
						_dirSeparator));
				}
			} else {
				string trimResult = directoryName.TrimEnd(_dirSeparator);
				// For relative paths a trailing "." segment is dropped, and a trailing ".." gets
				// another "..". Example: "..\.." gives "..\..\..\".
				if (StringUtilities.RightOfRightmostOf(trimResult, _dirSeparator) == ".") {
					result = CompleteDirectoryName(StringUtilities.LeftOfRightmostOf(trimResult,
						_dirSeparator));
				} else if (StringUtilities.RightOfRightmostOf(trimResult, _dirSeparator) == "..") {
					// Moving up from a ".." path means adding one more ".." level, not removing a
					// segment.
					result = CompleteDirectoryName(CompleteDirectoryName(trimResult) + "..");
				} else {
					result = CompleteDirectoryName(StringUtilities.LeftOfRightmostOf(trimResult, _dirSeparator));
				}
			}
			return result;
		}

		/// <summary>
		/// Добавляет имя файла к пути директории.
		/// </summary>
		/// <param name="directoryPath">Путь директории.</param>
		/// <param name="fileName">Имя файла.</param>
		/// <returns>Результат объединения <param name="directoryPath"> и <param name="fileName">.</returns>
		[Obsolete("Метод будет удален, необходимо использовать метод System.IO.Path.Combine")]
		public static string CombineFileName(string directoryPath, string fileName) {
			if (String.IsNullOrEmpty(fileName)) {
				throw new ArgumentNullOrEmptyException("fileName");
			}
			return Path.Combine(directoryPath, fileName);
		}

		/// <summary>
		/// Создает относительный путь до файла указанного домашней директорией.
		/// </summary>
		/// <param name="baseDirectoryPath">Абсолютный путь до базовой директории.</param>
		/// <param name="absoluteFilePath">Абсолютный путь до файла.</param>
		/// <returns>Относительный путь до файла указанного в параметре <paramref name="absoluteFilePath"/> 
		/// относительно директории, указанной в параметре <paramref name="baseDirectoryPath"/>.</returns>
		public static string MakeRelativePath(string baseDirectoryPath, string absoluteFilePath) {
			if (String.IsNullOrEmpty(baseDirectoryPath)) {
				throw new ArgumentNullOrEmptyException("baseDirectoryPath");
			}
			if (String.IsNullOrEmpty(absoluteFilePath)) {
				throw new ArgumentNullOrEmptyException("absoluteFilePath");
			}
			baseDirectoryPath = baseDirectoryPath.TrimEnd(_dirSeparator);
			// The file name is the text after the last separator. The directory part is what comes
			// before that name and keeps its trailing separator, so its split ends with an empty
			// segment.
			string fileNameOfAbsoluteFilePath = StringUtilities.RightOfRightmostOf(absoluteFilePath, _dirSeparator);
			string directoryOfAbsoluteFilePath = StringUtilities.LeftOfRightmostOf(absoluteFilePath,
				fileNameOfAbsoluteFilePath);
			// Base and file directories are split on both the directory and volume separators, so
			// the drive letter is compared as a segment of its own.
			string[] baseDirParts = baseDirectoryPath.Split(_pathSeparators);
			string[] directoryOfAbsoluteFilePathParts = directoryOfAbsoluteFilePath.Split(_pathSeparators);
			int equalsParts;
			for (equalsParts = 0; equalsParts < Math.Min(baseDirParts.Length, directoryOfAbsoluteFilePathParts.Length);
					equalsParts++) {
				if (!baseDirParts[equalsParts].Equals(directoryOfAbsoluteFilePathParts[equalsParts],
						StringComparison.OrdinalIgnoreCase)) {
					break;
				}
			}
			// When not even the first segment (the drive) matches, no relative path exists and the
			// absolute path is returned as given.
			if (equalsParts == 0) {
				return absoluteFilePath;
			}
			StringBuilder sbRelativeFilePath = new StringBuilder();
			// Example: base "C:\a" and file "C:\a\b\f.txt" give ".\b\f.txt". Base "C:\a\c" and
			// file "C:\a\b\f.txt" give "..\b\f.txt".
			if (equalsParts == baseDirParts.Length) {
				sbRelativeFilePath.Append(".").Append(_dirSeparator);
			} else {
				for (int i = equalsParts; i < baseDirParts.Length; i++) {
					sbRelativeFilePath.Append("..").Append(_dirSeparator);
				}
			}
			// The trailing empty segment of the directory split makes Join end with a separator,
			// so the file name can be appended straight after it.
			sbRelativeFilePath.Append(MakePath(directoryOfAbsoluteFilePathParts, equalsParts,
				directoryOfAbsoluteFilePathParts.Length - (equalsParts)));
			sbRelativeFilePath.Append(fileNameOfAbsoluteFilePath); 
			return sbRelativeFilePath.ToString();
		}

		/// <summary>
		/// Создает абсолютный путь до файла указанного относительным путем и базовой директорией.
		/// </summary>
		/// <param name="baseDirectoryPath">Абсолютный путь до базовой директории.</param>
		/// <param name="relativeFilePath">Относительный путь до файла.</param>
		/// <returns>Абсолютный путь до файла указанного в параметре <paramref name="relativeFilePath"/> 
		/// относительно директории, указанной в параметре <paramref name="baseDirectoryPath"/>.</returns>
		public static string MakeAbsolutePath(string baseDirectoryPath, string relativeFilePath) {
			// Trailing separators are trimmed from the base so that the base split holds only real
			// segments.
			baseDirectoryPath = baseDirectoryPath.TrimEnd(_dirSeparator);
			if (IsPathRooted(relativeFilePath)) {
				return relativeFilePath;
			}
			string[] baseDirParts = baseDirectoryPath.Split(_dirSeparator);
			// Unlike MakeRelativePath, the alternate separator is accepted here, but the volume
			// separator is not.
			string[] relativeFilePathParts = relativeFilePath.Split(_dirSeparator, Path.AltDirectorySeparatorChar);
			int startIndex;
			for (startIndex = 0; startIndex < relativeFilePathParts.Length; startIndex++) {
				if (!relativeFilePathParts[startIndex].Equals("..", StringComparison.Ordinal)) {
					break;
				}
			}
			// With no leading "..", a first "." segment, as produced by MakeRelativePath, is skipped.
			// Example: ".\b\f.txt" and "b\f.txt" on base "C:\a" give "C:\a\b\f.txt".
			if (startIndex == 0) {
				int firstIndex = relativeFilePathParts[0].Equals(".", StringComparison.Ordinal) ? 1 : 0;
				return baseDirectoryPath + _dirSeparator + MakePath(relativeFilePathParts, firstIndex,
					relativeFilePathParts.Length - firstIndex);
			}
			string relativeFilePartPath = MakePath(relativeFilePathParts, startIndex,
				relativeFilePathParts.Length - startIndex);
			// Each leading ".." removes one base segment, and the count is clamped at zero.
			// Example: "..\b\f.txt" on base "C:\a\c" gives "C:\a\b\f.txt".
			return MakePath(baseDirParts, 0, Math.Max(0, baseDirParts.Length - startIndex)) + _dirSeparator +
				relativeFilePartPath; 
		}

		/// <summary>
		/// Проверяет атрибуты файла ReadOnly.
		/// </summary>
		/// <param name="fileName">Путь к файлу.</param>
		/// <exception cref="IOException">Файл в режиме ReadOnly.</exception>
		public static void CheckIsReadOnly(string fileName) {
			if (IsReadOnly(fileName)) {
				throw new IOException(string.Format(new LocalizableString(@"Norlelia.Common",
					@"Exception.FileUtilities.IsReadOnly"), fileName));
			}
		}

		/// <summary>
		/// Возвращает <b>true</b> если файл имеет атрибут ReadOnly.
		/// </summary>
		/// <param name="fileName">Путь к файлу.</param>
		/// <returns>True если файл имеет атрибут ReadOnly, в противном случае false.</returns>
		public static bool IsReadOnly(string fileName) {
			// A missing file is reported as not read-only rather than throwing.
			if (!File.Exists(fileName)) {
				return false;
			}
			return ((File.GetAttributes(fileName) & FileAttributes.ReadOnly) == FileAttributes.ReadOnly);
		}

		/// <summary>
		/// Возвращает <b>true</b> если файл заблокирован.
		/// </summary>
		/// <param name="fileName">Путь к файлу.</param>
		/// <returns>True если файл заблокирован, в противном случае false.</returns>
		public static bool IsLocked(string fileName) {
			if (!File.Exists(fileName)) {
				return false;
			}
			try {
				// Opening with FileShare.None fails with IOException while any other handle is
				// open. Other failures, such as access denied, are not caught here.
				using (new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None)) {}
			} catch (IOException) {
				return true;
			}
			return false;
		}

		/// <summary>
		/// Удаляет файл если он существует.
		/// </summary>
		/// <param name="fileName">Путь к файлу.</param>
		/// <returns>True в случае успешного удаления, в противном случае false.</returns>
		/// <exception cref="System.IO.IOException">Файл открыт в другом процессе.</exception>
		public static bool Delete(string fileName) {
			if (!File.Exists(fileName)) {
				return false;
			}
			// File.Delete fails on read-only files, so the attribute is cleared first.
			if (IsReadOnly(fileName)) {
				ResetReadOnlyAttribute(fileName);
			}
			File.Delete(fileName);
			return true;
		}

		/// <summary>
		/// Выставляет атрибут ReadOnly у файла.
		/// </summary>
		/// <param name="fileName">Путь к файлу.</param>
		public static void SetReadOnlyAttribute(string fileName) {
			if (File.Exists(fileName)) {
				File.SetAttributes(fileName, File.GetAttributes(fileName) | FileAttributes.ReadOnly);
			}
		}

		/// <summary>
		/// Сбрасывает атрибут ReadOnly у файла.
		/// </summary>
		/// <param name="fileName">Путь к файлу.</param>
		public static void ResetReadOnlyAttribute(string fileName) {
			if (File.Exists(fileName) && IsReadOnly(fileName)) {
				File.SetAttributes(fileName, File.GetAttributes(fileName) & ~FileAttributes.ReadOnly);
			}
		}

		/// <summary>
		/// Заменяет файл на файл с другим именем.
		/// </summary>
		/// <param name="sourceFileName">Путь к исходному файлу.</param>
		/// <param name="destinationFileName">Путь к файлу назначения.</param>
		/// <param name="deleteSourceFile">Удалить ли файл из источника.</param>
		/// <returns>True в случае успешной замены файла, в противном случае false.</returns>
		public static bool Replace(string sourceFileName, string destinationFileName, bool deleteSourceFile) {
			return Replace(sourceFileName, destinationFileName, deleteSourceFile, false);
		}

		/// <summary>
		/// Заменяет файл на файл с другим именем.
		/// </summary>
		/// <param name="sourceFileName">Путь к исходному файлу.</param>
		/// <param name="destinationFileName">Путь к файлу назначения.</param>
		/// <param name="deleteSourceFile">Удалить ли файл из источника.</param>
		/// <param name="forceReplace">Выполнить замену файла не смотря на атрибут ReadOnly.</param>
		/// <returns>True в случае успешной замены файла, в противном случае false.</returns>
		public static bool Replace(string sourceFileName, string destinationFileName,
				bool deleteSourceFile, bool forceReplace) {
			if (!File.Exists(sourceFileName)) {
				return false;
			}
			// A destination that does not exist passes this check. Without forceReplace, File.Copy
			// below throws if the destination exists at all.
			if (IsReadOnly(destinationFileName)) {
				if (!forceReplace) {
					throw new IOException(String.Format(new LocalizableString(@"Norlelia.Common",
						@"Exception.FileUtilities.IsReadOnly"), destinationFileName));
				}
				ResetReadOnlyAttribute(destinationFileName);
			}
			// Overwrite is allowed only when forceReplace is set.
			File.Copy(sourceFileName, destinationFileName, forceReplace);
			if (deleteSourceFile) {
				// The source is deleted only after the copy has succeeded, so a failed copy leaves
				// the source in place.
				Delete(sourceFileName);
			}
			return true;
		}

		/// <summary>
		/// Возвращает MD5-код указанного файла.
		/// </summary>
		/// <param name="sourceFileName">Имя файла, по которому датся расчет хэш-кода.</param>
		/// <returns>MD5-код файла.</returns>
		public static string GetMD5Hash(string sourceFileName) {
			return GetMD5Hash(File.ReadAllBytes(sourceFileName));
		}

		/// <summary>
		/// Возвращает MD5-код данных.
		/// </summary>
		/// <param name="source">Данные, по которым датся расчет хэш-кода.</param>
		/// <returns>MD5-код данных.</returns>
		public static string GetMD5Hash(byte[] source) {
			byte[] hash = MD5.ComputeHash(source);
			string hex;
			var result = new StringBuilder(hash.Length * 2);
			for (int i = 0; i < hash.Length; i++) {
				// Lowercase hex with two characters per byte gives a 32-character string for MD5.
				hex = hash[i].ToString("x2", CultureInfo.InvariantCulture);
				result.Append(hex);
			}
			return result.ToString();
		}

		/// <summary>
		/// Возвращает MD5-код строки.
		/// </summary>
		/// <param name="source">Строка, по которым датся расчет хэш-кода.</param>
		/// <returns>MD5-код строки data.</returns>
		public static string GetMD5HashFromString(this string source) {
			// The string is hashed as UTF-16LE bytes, so the result differs from the hash of the
			// same text stored as UTF-8.
			return GetMD5Hash(Encoding.Unicode.GetBytes(source));
		}

		/// <summary>
		/// Возвращает уникальное имя файла.
		/// </summary>
		/// <returns>Уникальное имя для файла.</returns>
		/// <param name="directory">Выходная директория.</param>
		/// <param name="fileName">Имя файла.</param>
		/// <param name="fileExtension">Расширение файла.</param>
		public static string GetUniqueFileName(string directory, string fileName, string fileExtension) {
			string result = Path.Combine(directory, fileName + fileExtension);
			if (!File.Exists(result)) {
				return result;
			}
			int iterator = 1;
			do {
				// A counter goes between the name and the extension: "a.txt", then "a1.txt",
				// "a2.txt" and so on. The check and the later file creation are separate steps, so
				// the name can be taken in between.
				result = Path.Combine(directory, fileName + iterator++ + fileExtension);
			} while (File.Exists(result));
			return result;
		}

		/// <summary>
		/// Возвращает уникальное имя файла.
		/// </summary>
		/// <param name="directory">Выходная директория.</param>
		/// <param name="fileName">Имя файла.</param>
		/// <returns>Уникальное имя файла в выходной директории.</returns>
		public static string GetUniqueFileName(string directory, string fileName) {
			string name = Path.GetFileNameWithoutExtension(fileName);
			string extension = Path.GetExtension(fileName);
			return GetUniqueFileName(directory, name, extension);
		}

		/// <summary>
		/// Создает директорию.
		/// </summary>
		/// <param name="directory">Директория.</param>
		public static void CreateDirectory(DirectoryInfo directory) {
			if (directory.Exists) {
				return;
			}
			// Parent directories are created from the top down. Parent is null for a root, and
			// this line would then throw only if the root itself does not exist.
			if (!directory.Parent.Exists) {
				CreateDirectory(directory.Parent);
			}
			directory.Create();
		}

		/// <summary>
		/// Создание директории по пути файла.
		/// </summary>
		/// <param name="filePath">Путь к файлу.</param>
		public static void CreateDirectoryByFilePath(string filePath) {
			ValidateUtilities.CheckArgumentNullOrEmpty(filePath, "filePath");
			// GetDirectoryName returns null for a root path and an empty string for a bare file
			// name; in both cases there is no directory to create.
			string dirPath = Path.GetDirectoryName(filePath);
			if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath)) {
				Directory.CreateDirectory(dirPath);
			}
		}

		/// <summary>
		/// Удаляет директорию.
		/// </summary>
		/// <param name="directoryPath">Путь к директории.</param>
		public static void DeleteDirectory(string directoryPath, bool isRecursive = false) {
			if (string.IsNullOrEmpty(directoryPath)) {
				throw new ArgumentNullOrEmptyException("directoryPath");
			}
			if (Directory.Exists(directoryPath)) {
				Directory.Delete(directoryPath, isRecursive);
			}
		}

		/// <summary>
		/// Записать в файл в режиме добавления.
		/// </summary>
		/// <param name="filePath">Путь к файлу.</param>
		/// <param name="text">Добавляемый текст.</param>
		/// <param name="useWriteLine">Если true, значит писать с переводом строки.</param>
		public static void WriteInFile(string filePath, string text, bool useWriteLine = true) {
			using (FileStream fs = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.Write)) {
				// FileMode.Append cannot be used with this pattern, so OpenOrCreate followed by a
				// seek to the end gives the same append behaviour.
				fs.Seek(fs.Length, SeekOrigin.Begin);
				// Disposing the StreamWriter also closes fs; the outer using then disposes an
				// already closed stream.
				using (StreamWriter sw = new StreamWriter(fs)) {
					if (useWriteLine) {
						sw.WriteLine(text);
					} else {
						sw.Write(text);
					}
					sw.Flush();
				}
			}
		}

		/// <summary>
		/// Возвращает значение определяющее правильность пути к файлу.
		/// </summary>
		/// <param name="path">Путь к файлу.</param>
		/// <returns>True - если путь к файлу задан верно, в противном случае false.</returns>
		public static bool GetIsPathValid(string path) {
			try {
				// Only ArgumentException is treated as invalid. Other exceptions from GetFullPath,
				// such as NotSupportedException or PathTooLongException, propagate to the caller.
				Path.GetFullPath(path);
			} catch(ArgumentException) {
				return false;
			}
			return true;
		}

		/// <summary>
		/// Сброс атрибутов для всех элементов директории.
		/// </summary>
		/// <param name="directoryPath">Путь к директории.</param>
		public static void ResetAllAttributes(string directoryPath) {
			DirectoryInfoFactory directoryFactory = new DirectoryInfoFactory();
			TS.IDirectoryInfo rootDirectory = directoryFactory.Create(directoryPath);
			if (!rootDirectory.Exists) {
				return;
			}
			InternalResetAllAttributesForAllItems(rootDirectory);
		}

		/// <summary>
		/// Выставляет атрибут Hidden у файла.
		/// </summary>
		/// <param name="fileName">Путь к файлу.</param>
		public static void SetHiddenAttribute(string fileName) {
			if (File.Exists(fileName)) {
				File.SetAttributes(fileName, File.GetAttributes(fileName) | FileAttributes.Hidden);
			}
		}

		/// <summary>
		/// Возвращает список существующих файлов.
		/// </summary>
		/// <param name="directoryPath">Путь к директории.</param>
		/// <param name="searchPattern">Комбинация фильтров.</param>
		/// <param name="skipPaths">Список директорий (файлов), которые надо исключить из результата.</param>
		/// <returns>Список файлов.</returns>
		public static IEnumerable<string> GetFiles(string directoryPath, string searchPattern,
				IEnumerable<string> skipPaths = null) {
			// Searches recursively through all subdirectories; skipPaths is then matched against
			// the full file paths.
			string[] filePaths = Directory.GetFiles(directoryPath, searchPattern,
				SearchOption.AllDirectories);
			return GetFilteredPaths(filePaths, skipPaths);
		}

		#endregion

	}

	#endregion
}
