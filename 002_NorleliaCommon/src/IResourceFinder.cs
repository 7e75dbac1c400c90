namespace Norlelia.Common
{
	using System.Globalization;
	using System.Resources;

	#region Interface: IResourceFinder

	/// <summary>
	/// Finds a localized value of a resource manager, falling back from the requested culture to
	/// other cultures.
	/// </summary>
	public interface IResourceFinder
	{

		/// <summary>
		/// Returns the string <paramref name="itemName"/> of <paramref name="culture"/> or of a fallback culture.
		/// </summary>
		string FindString(ResourceManager resourceManager, string itemName, CultureInfo culture);

		/// <summary>
		/// Returns the object <paramref name="objectName"/> of <paramref name="culture"/> or of a fallback culture.
		/// </summary>
		object FindObject(ResourceManager resourceManager, string objectName, CultureInfo culture);

	}

	#endregion

}
