namespace Norlelia.Core
{

	/// <summary>
	/// Направление пересылки.
	/// </summary>
	public enum MessageDirection
	{
		/// <summary>
		/// Подписка.
		/// </summary>
		Subscribe,

		/// <summary>
		/// Публикация.
		/// </summary>
		Publish
	}
}
