namespace Norlelia.Core.Translation
{

	/// <summary>
	/// Вид ресурса.
	/// </summary>
	public enum ResourceKind
	{

		/// <summary>
		/// Конфигурационный ресурс.
		/// </summary>
		Configuration = 0,

		/// <summary>
		/// Данные.
		/// </summary>
		Data = 1

	}
}
