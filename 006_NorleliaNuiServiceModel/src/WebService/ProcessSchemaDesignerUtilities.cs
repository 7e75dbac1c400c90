/*
 * Writes localized text sent by the client into process schema elements. ApplyResources reads keys
 * made of an element UId and a property name, finds each element through the caller's delegate,
 * resolves its LocalizableString property and passes the culture map to ApplyCultureValues.
 * ReleaseLocalizableValues binds a schema to its workspace resource manager and releases that
 * manager's resources.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.Collections.Generic;
	using System.Globalization;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;

	internal static class ProcessSchemaDesignerUtilities
	{
		#region Methods: Private

		private static LocalizableString GetLocalizableProperty(object element, string clientPropertyName,
				DesignModeClassResolver resolver) {
			string elementPropertyName;
			// Parameter values live on SourceValue, so the client names "displayValue" and
			// "value", matched case-sensitively, map to its LocalizableDisplayValue and
			// LocalizableValue.
			if (element is ProcessSchemaParameter processSchemaParameter && (clientPropertyName == "displayValue"
					|| clientPropertyName == "value")) {
				element = processSchemaParameter.SourceValue;
				elementPropertyName = (clientPropertyName == "displayValue")
					? "LocalizableDisplayValue" : "LocalizableValue";
			} else {
				// Other properties are found through the design-mode description of the element's
				// type, ignoring case, and then read by their declared name.
				DesignModePropertyDescriptor property = resolver.ResolveClass(element.GetType())
					.Properties.Find(d => d.Name.Equals(clientPropertyName, StringComparison.OrdinalIgnoreCase));
				elementPropertyName = property.Name;
			}
			return (LocalizableString) ReflectionUtilities.GetPropertyValue(element, elementPropertyName);
		}

		internal static void ReleaseLocalizableValues(AppConnection appConnection, Schema schema) {
			SysWorkspace workspace = appConnection.Workspace;
			string resourceManagerName = schema.GetResourceManagerName();
			var manager = workspace.ResourceStorage.GetManager(resourceManagerName);
			schema.ResourceManager = manager;
			manager.ReleaseAllResources();
		}

		internal static void ApplyCultureValues(Dictionary<string, string> cultureValues, LocalizableString property) {
			// A null value for the current culture clears every culture and ignores the rest of
			// the map; for example, {"en-US": null} under en-US empties the whole string.
			if (cultureValues.ContainsKey(CultureInfo.CurrentCulture.Name) && (cultureValues[CultureInfo.CurrentCulture.Name] == null)) {
				property.ClearCultureValues();
				return;
			}
			foreach (var cultureValue in cultureValues) {
				var value = cultureValue.Value;
				var culture = CultureInfo.GetCultureInfo(cultureValue.Key);
				// Otherwise, each null value clears only its own culture and each non-null value
				// sets it.
				if (value != null) {
					property.SetCultureValue(culture, value);
				} else {
					property.ClearCultureValue(culture);
				}
			}
		}

		internal static void ApplyResources(DesignModeClassResolver resolver,
				Dictionary<string, Dictionary<string, string>> resources, Func<Guid, object> findElement) {
			if (resources == null) {
				return;
			}
			foreach (var elementKey in resources.Keys) {
				// A key such as "<guid>.caption" splits into the element UId and the client
				// property name; Guid.Parse throws if the first part is malformed.
				var key = elementKey.Split('.');
				var elementUId = Guid.Parse(key[0]);
				var element = findElement(elementUId);
				var pairs = resources[elementKey];
				// A missing element stops the whole loop, with the values gathered into a
				// LocalizableString and used as the exception message, so elements handled earlier
				// stay changed.
				if (element == null) {
					var localizableString = new LocalizableString();
					ApplyCultureValues(pairs, localizableString);
					throw new ArgumentNullOrEmptyException((string)localizableString);
				}
				var clientPropertyName = key[1];
				var property = GetLocalizableProperty(element, clientPropertyName, resolver);
				// Properties that read as null are skipped.
				if (property != null) {
					ApplyCultureValues(pairs, property);
				}
			}
		}

		#endregion
	}
}
