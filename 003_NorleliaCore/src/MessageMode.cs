namespace Norlelia.Core
{
	/// <summary>
	/// Режим передачи сообщений. Точка-точка или широковещательный.
	/// </summary>
	public enum MessageMode
	{
		/// <summary>
		/// Широковещательный режим. Рассылка сообщения всем подписчикам.
		/// </summary>
		Broadcast,

		/// <summary>
		/// Режим "точка-точка". Сообщение получит только один из подписчиков.
		/// </summary>
		PointToPoint,
	}
}
