/*
 * Converts LocalizableString values to dictionaries keyed by culture name, such as "en-US", for
 * transfer to clients.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;

	public static class CoreLocalizableString
	{
		/// <summary>
		/// Starts from the cultures in GeneralResourceStorage. When the feature setting is on, it
		/// also passes the string's own value cultures to AddRangeIfNotExists, so values stored
		/// under inactive cultures can be exported.
		/// </summary>
		private static List<System.Globalization.CultureInfo> GetCultureList(LocalizableString source) {
			var cultures = GeneralResourceStorage.Cultures;
			var localizableStringCultureValues = source.CultureValues.Select(cultureValue => cultureValue.Key) ;
			var itemCultures = new List<System.Globalization.CultureInfo>(cultures);
			if (GlobalAppSettings.FeatureLocalizableStringToDictionaryWithInactiveCultureValues) {
				itemCultures.AddRangeIfNotExists(localizableStringCultureValues);
			}
			return itemCultures;
		}

		/// <summary>
		/// Cultures without a value are skipped, so a string set only for "en-US" yields a single
		/// entry.
		/// </summary>
		public static Dictionary<string, string> ToDictionary(this LocalizableString source) {
			var items = new Dictionary<string, string>();
			var itemCultures = GetCultureList(source);
			foreach (var culture in itemCultures) {
				if (!source.HasCultureValue(culture)) {
					continue;
				}
				items.Add(culture.Name, source.GetCultureValue(culture));
			}
			return items;
		}

		/// <summary>
		/// The culture supplies only the key. The value is source.Value, not a lookup of that
		/// culture's value.
		/// </summary>
		public static Dictionary<string, string> ToDictionary(this LocalizableString source,
				System.Globalization.CultureInfo culture) {
			return new Dictionary<string, string>() {
				{ culture.Name, source.Value }
			};
		}
	}
}
