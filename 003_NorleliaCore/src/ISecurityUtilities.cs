namespace Norlelia.Core
{
	
	/// <summary>
	/// Утилиты безопасной работы.
	/// </summary>	
	internal interface ISecurityUtilities
	{
		/// <summary>
		/// Вырезает из строки включение пути.
		/// </summary>
		/// <param name="stringWithLocalPath">Строка, содержащая локальный путь.</param>
		string RemoveLocalPath(string stringWithLocalPath);
	}
}
