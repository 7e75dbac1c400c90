namespace Norlelia.Core.Packages {

	using System.IO;
	using Norlelia.Common;

	/// <summary>
	/// Файл для блокировки операций коммита.
	/// </summary>
	internal class CommitLockerManager : ICommitLockerManager {

		#region Constants: Internal

		/// <summary>
		/// Имя файла блокировки.
		/// </summary>
		internal const string CommitLockerFileName = "CommitLocker";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Возвращает имя файла блокировки.
		/// </summary>
		public string FileName {
			get {
				return CommitLockerFileName;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Создает файл блокировки по заданному пути.
		/// </summary>
		/// <param name="directoryPath">Путь по которому необходимо создать файл блокировки.</param>
		public void Create(string directoryPath) {
			// Nothing is done if the marker file already exists. A missing directory is created
			// first, since File.Create does not create directories.
			var filePath = Path.Combine(directoryPath, FileName);
			if (!File.Exists(filePath)) {
				if (!Directory.Exists(directoryPath)) {
					Directory.CreateDirectory(directoryPath);
				}
				// The file is empty and closed at once; only its existence matters.
				using (var file = File.Create(filePath)) { }
				// The marker file is hidden after it is created.
				FileUtilities.SetHiddenAttribute(filePath);
			}
		}

		/// <summary>
		/// Предоставляет информацию о наличие файла блокировки по указанному пути.
		/// </summary>
		/// <param name="directoryPath">Путь по которому необходимо проверять существование файла блокировки.</param>
		/// <returns>Возвращает "истина", если по указанному пути файл блокировки существует.</returns>
		public bool Exists(string directoryPath) {
			return File.Exists(GetFilePath(directoryPath));
		}

		/// <summary>
		/// Формирует путь к файлу блокировки.
		/// </summary>
		/// <param name="directoryPath"><see cref="string"/> Путь к контейнеру файла блокировки.</param>
		/// <returns><see cref="string"/> Путь к файлу блокировки.</returns>
		public string GetFilePath(string directoryPath) {
			return Path.Combine(directoryPath, FileName);
		}

		/// <summary>
		/// Формирует путь к файлу блокировки по URI.
		/// </summary>
		/// <param name="uriPath"><see cref="Uri"/> Путь к контейнеру файла блокировки.</param>
		/// <returns><see cref="Uri"/> Путь к файлу блокировки.</returns>
		public System.Uri GetFilePathUri(System.Uri uriPath) {
			// The remote counterpart of GetFilePath: it builds the marker path under a repository
			// URI instead of a local folder.
			return UriUtilities.Append(uriPath, FileName);
		}

		#endregion

	}

}
