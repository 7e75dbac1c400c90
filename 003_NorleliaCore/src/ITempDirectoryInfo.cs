namespace Norlelia.Core
{

	/// <summary>
	/// Предоставляет сведения о каталоге временных файлов.
	/// </summary>
	internal interface ITempDirectoryInfo
	{
		/// <summary>
		/// Возвращает путь к каталогу временных файлов.
		/// </summary>
		string GetTempDirectoryPath();
	}

}
