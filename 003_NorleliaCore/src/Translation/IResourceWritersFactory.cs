namespace Norlelia.Core.Translation
{
	/// <summary>
	/// Фабрика записи ресурсов.
	/// </summary>
	internal interface IResourceWritersFactory
	{

		/// <summary>
		/// Получения писателя ресурса.
		/// </summary>
		/// <param name="resourceKind">Вид ресурса</param>
		/// <returns>Писатель ресурсов</returns>
		IResourceWriter GetResourceWriter(ResourceKind resourceKind);

	}
}
