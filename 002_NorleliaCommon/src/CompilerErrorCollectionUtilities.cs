#region Imports

using System;
using System.CodeDom.Compiler;
using System.IO;

#endregion

namespace Norlelia.Common {
	#region Class: CompilerErrorCollectionUtilities

	/// <summary>
	/// Представляет утилиту для работы СС ошибок <see cref="CompilerError"/>
	/// </summary>
	public static class CompilerErrorCollectionUtilities {

		/// <summary>
		/// Определяет, следует ли добавить предупреждение компиляции в результирующую коллекцию
		/// </summary>
		/// <param name="compilerError">Ошибка компиляции</param>
		/// <returns>Является ли ошибка по типу допустимой</returns>
		private static bool ShouldAddWarning(CompilerError compilerError) {
			// CS0108: метод скрывает унаследованный член. Используйте ключевое слово new, если сокрытие было предусмотрено.
			// CS0114: метод скрывает унаследованный член; отсутствует ключевое слово override. 
			// При этом добавляется ключевое слово new.
			// CS0618: используемый член помечен как устаревший.
			// CS0612: "ReturnType" не рекомендуется использовать и может перестать поддерживаться в будущих версиях.
			if (compilerError.ErrorNumber.Contains("CS0108") ||
				compilerError.ErrorNumber.Contains("CS0114") ||
				compilerError.ErrorNumber.Contains("CS0618") ||
				compilerError.ErrorNumber.Contains("CS0612")) {
				// Only these four warning numbers survive filtering; every other warning is
				// dropped.
				return true;
			}
			return false;
		}

		/// <summary>
		/// Удаление пути файла, генерирующего ошибку <see cref="CompilerError"/>
		/// </summary>
		/// <param name="source"><see cref="CompilerError"/></param>
		public static void DeleteFilePath(this CompilerError source) {
			// Null, empty or whitespace names are left untouched; otherwise only the file name
			// remains, e.g. "C:\src\A.cs" becomes "A.cs".
			if (!string.IsNullOrWhiteSpace(source.FileName)) {
				source.FileName = Path.GetFileName(source.FileName);
			}
		}

		/// <summary>
		/// Удаление путей файлов во всех ошибках в коллекции <see cref="CompilerErrorCollection"/>
		/// </summary>
		/// <param name="source"><see cref="CompilerErrorCollection"/></param>
		public static void DeleteFilesPath(this CompilerErrorCollection source) {
			foreach (CompilerError data in source) {
				data.DeleteFilePath();
			}
		}

		/// <summary>
		/// Создает коллекцию, содержащую ошибки и допустимые предупреждения без путей файлов <see cref="CompilerErrorCollection"/>
		/// </summary>
		/// <param name="source">Текущая коллекция ошибок <see cref="CompilerErrorCollection"/></param>
		/// <returns>Возвращает отфильтрованную коллекцию ошибок <see cref="CompilerErrorCollection"/></returns>
		public static CompilerErrorCollection PrepareCompilerErrorCollection(this CompilerErrorCollection source) {
			var compilerErrorsCollection = new CompilerErrorCollection();
			foreach (CompilerError compilerError in source) {
				// Errors always pass; warnings pass only if tolerated.
				if (!compilerError.IsWarning || ShouldAddWarning(compilerError)) {
					// The source error objects are modified in place and shared with the new
					// collection, not copied.
					compilerError.DeleteFilePath();
					compilerErrorsCollection.Add(compilerError);
				}
			}
			return compilerErrorsCollection;
		}

		#endregion
	}
}
