namespace Norlelia.Core.Packages
{
	/// <summary>
	/// Always produces the flat URI layout. Swapping the generator here changes every package URI
	/// computed by the storage.
	/// </summary>
	internal class PackageUriGeneratorFactory
	{
		/// <summary>
		/// Создает экземпляр генератора Uri для пакетов.
		/// </summary>
		/// <returns>Созданный генератор Uri для пакетов.</returns>
		internal static BasePackageUriGenerator CreateInstance() {
			return new PackageFlatUriGenerator();
		}
	}
}
