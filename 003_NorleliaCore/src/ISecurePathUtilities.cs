namespace Norlelia.Core
{

	/// <summary>
	/// Утилиты удаления пути из сообщений типа string.  
	/// </summary>
	internal interface ISecurePathUtilities
	{
		/// <summary>
		/// Удаляет из сообщения путь к локальной временной папке.
		/// </summary>
		/// <param name="message">Сообщение.</param>
		string RemoveLocalTempPath(string message);
	}

}
