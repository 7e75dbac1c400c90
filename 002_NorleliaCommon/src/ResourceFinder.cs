/*
 * Looks up a localized string or object in a ResourceManager and falls back through other cultures
 * until it finds a non-empty value. FindString and FindObject check their arguments, then pass
 * FindLocalizedValue a getter and an emptiness test. FindLocalizedValue tries the requested
 * culture first, then DefCulture, then each other culture in GeneralResourceStorage.Cultures, in
 * list order.
 */
namespace Norlelia.Common
{
	using System.Globalization;
	using System.Resources;

	internal class ResourceFinder : IResourceFinder
	{

		#region Properties: Private

		/// <summary>
		/// Read from GeneralResourceStorage once, when the instance is created, so a later change
		/// there does not reach an existing finder.
		/// </summary>
		private CultureInfo DefCulture { get; } = GeneralResourceStorage.DefCulture;
		#endregion

		#region Methods: Private

		/// <summary>
		/// Overwrites localizedValue whenever the set exists, even with an empty value, so the
		/// caller keeps the last value it read as a fallback.
		/// </summary>
		private static bool TryFindValue<T>(System.Func<ResourceSet, T> getValueFromResourceSet,
				System.Func<T, bool> getIsEmptyValue, ResourceSet resourceSet, ref T localizedValue) {
			if (resourceSet != null) {
				localizedValue = getValueFromResourceSet(resourceSet);
				if (!getIsEmptyValue(localizedValue)) {
					return true;
				}
			}
			return false;
		}

		private T FindLocalizedValue<T>(ResourceManager resourceManager, CultureInfo currentCulture,
				System.Func<ResourceSet, T> getValueFromResourceSet, System.Func<T, bool> getIsEmptyValue) {
			var localizedValue = default(T);
			// With both flags true, ResourceManager may load the set and walk to parent cultures
			// itself before this method tries the next culture.
			var resourceSet = resourceManager.GetResourceSet(currentCulture, true, true);
			if (TryFindValue(getValueFromResourceSet, getIsEmptyValue, resourceSet, ref localizedValue)) {
				return localizedValue;
			}
			resourceSet = resourceManager.GetResourceSet(DefCulture, true, true);
			if (TryFindValue(getValueFromResourceSet, getIsEmptyValue, resourceSet, ref localizedValue)) {
				return localizedValue;
			}
			var cultures = GeneralResourceStorage.Cultures;
			var cultureCount = cultures.Count;
			for (var i = 0; i < cultureCount; i++) {
				var culture = cultures[i];
				// Skips the two cultures already tried above, so no set is read twice.
				if (!culture.Equals(currentCulture) && !culture.Equals(DefCulture)) {
					resourceSet = resourceManager.GetResourceSet(culture, true, true);
					if (TryFindValue(getValueFromResourceSet, getIsEmptyValue, resourceSet, ref localizedValue)) {
						return localizedValue;
					}
				}
			}
			// No culture gave a non-empty value, so this is the last value read, or default(T) if
			// no resource set was found.
			return localizedValue;
		}
		#endregion

		#region Methods: Public

		public string FindString(ResourceManager resourceManager, string itemName, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNull(resourceManager, nameof(resourceManager));
			ValidateUtilities.CheckArgumentNullOrEmpty(itemName, nameof(itemName));
			ValidateUtilities.CheckArgumentNull(culture, nameof(culture));
			// The name lookup ignores case, and an empty string counts as not found, just like
			// null.
			return FindLocalizedValue(resourceManager, culture, resourceSet => resourceSet.GetString(itemName, true),
				value => value.IsNullOrEmpty());
		}

		public object FindObject(ResourceManager resourceManager, string objectName, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNull(resourceManager, nameof(resourceManager));
			ValidateUtilities.CheckArgumentNullOrEmpty(objectName, nameof(objectName));
			ValidateUtilities.CheckArgumentNull(culture, nameof(culture));
			return FindLocalizedValue(resourceManager, culture, resourceSet => resourceSet.GetObject(objectName),
				value => value == null);
		}
		#endregion

	}
}
