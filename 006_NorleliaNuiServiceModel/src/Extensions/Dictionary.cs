/*
 * Builds a LocalizableString from a map of culture names to text, the inverse of the ToDictionary
 * extension.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using Norlelia.Common;

	public static class Dictionary
	{
		public static LocalizableString ToLocalizableString(
				this System.Collections.Generic.Dictionary<string, string> source) {
			LocalizableString result = new LocalizableString();
			foreach (var localizableDictionaryValue in source) {
				// Each key must be a valid culture name such as "en-US". An unknown name makes the
				// CultureInfo constructor throw, and that stops the whole conversion.
				var cultureInfo = new System.Globalization.CultureInfo(localizableDictionaryValue.Key);
				result.SetCultureValue(cultureInfo, localizableDictionaryValue.Value);
			}
			return result;
		}
	}
}
