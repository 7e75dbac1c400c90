using System.Collections.Generic;
namespace Norlelia.Core.Translation
{
	using System.Collections.Generic;

	/// <summary>
	/// Фабрика ридеров ресурсов.
	/// </summary>
	internal interface IResourceReadersFactory
	{

		/// <summary>
		/// Получение ридеров ресурсов.
		/// </summary>
		/// <returns>Ридеры ресурсов</returns>
		IEnumerable<IResourceReader> GetResourceReaders();

	}
}
