using Norlelia.Common;
using Norlelia.Core.Packages;
using Norlelia.Core.ImageAPI;
using Norlelia.Core.Factories;
using Norlelia.Core.Store;
namespace Norlelia.Core.Packages
{
	/// <summary>
	/// Success is 0, so a default-initialized result reads as Success.
	/// </summary>
	public enum BuildResultType
	{
		/// <summary>
		/// Сборка сюмюрки пакетов завершилась успешно.
		/// </summary>
		Success,
		/// <summary>
		/// Сборка сюмюрки завершилась с ошибкой.
		/// </summary>
		Error,
		/// <summary>
		/// Отсутствуют изменения в сюмюрке.
		/// </summary>
		NoChanges
	}
}
