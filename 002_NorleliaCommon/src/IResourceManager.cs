namespace Norlelia.Common
{
	using System.Globalization;
	using System.Resources;

	#region Interface: IResourceManager

	/// <summary>
	/// Gives the localized strings and objects of one named set of resources.
	/// </summary>
	public interface IResourceManager
	{

		/// <summary>
		/// Name of the resources.
		/// </summary>
		string BaseName { get; }

		/// <summary>
		/// Returns the object <paramref name="name"/> of <paramref name="culture"/>.
		/// </summary>
		object GetObject(string name, CultureInfo culture);

		/// <summary>
		/// Returns the object <paramref name="name"/> of the current culture of
		/// <see cref="GeneralResourceStorage"/>, falling back to other cultures.
		/// </summary>
		object GetObject(string name);

		/// <summary>
		/// Returns the object <paramref name="name"/> of <paramref name="culture"/>; when it has none,
		/// that of the default culture, then of the other known cultures.
		/// </summary>
		object GetObjectWithCultureFallback(string name, CultureInfo culture);

		/// <summary>
		/// Returns the string <paramref name="name"/> of <paramref name="culture"/>.
		/// </summary>
		string GetString(string name, CultureInfo culture);

		/// <summary>
		/// Returns the string <paramref name="name"/> of the current culture of
		/// <see cref="GeneralResourceStorage"/>, falling back to other cultures.
		/// </summary>
		string GetString(string name);

		/// <summary>
		/// Returns the string <paramref name="name"/> of <paramref name="culture"/>; when it has none,
		/// that of the default culture, then of the other known cultures.
		/// </summary>
		string GetStringWithCultureFallback(string name, CultureInfo culture);

		/// <summary>
		/// Returns the resource set of <paramref name="culture"/>.
		/// </summary>
		ResourceSet GetResourceSet(CultureInfo culture, bool createIfNotExists, bool tryParents);

		/// <summary>
		/// Releases the loaded resource sets.
		/// </summary>
		void ReleaseAllResources();

	}

	#endregion

}
