/*
 * Wraps a base resource manager together with per-culture replacement managers. Every lookup goes
 * through GetWithFallback. When the UseCustomCoreLocalizations feature is enabled and at least one
 * custom manager exists, the manager registered for the exact culture is asked first. The base
 * manager answers when no custom manager is registered or the custom result is null. Overloads
 * without a culture use GeneralResourceStorage.CurrentCulture only to pick the custom manager.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;

using Creatio.FeatureToggling;

namespace Norlelia.Common
{

	internal class CustomizableCultureResourceManager: IResourceManager
	{

		private readonly Dictionary<CultureInfo, IResourceManager> _customManagers;
		private readonly IResourceManager _baseManager;

		public CustomizableCultureResourceManager(Dictionary<CultureInfo, IResourceManager> customManagers, IResourceManager baseManager) {
			_customManagers = customManagers;
			_baseManager = baseManager;
		}
		public string BaseName {
			get {
				return _baseManager.BaseName;
			}
		}

		private bool UseCustomManager() {
			// The feature toggle is read on every lookup, so switching it takes effect without
			// rebuilding this object.
			return Features.GetIsEnabled<CommonFeatures.UseCustomCoreLocalizations>() && _customManagers.Any();
		}

		private IResourceManager GetCustomManager(CultureInfo culture) {
			if (culture == null) {
				throw new ArgumentNullException(nameof(culture));
			}
			// Lookup is by exact culture key with no walk up to parent cultures, so a manager
			// registered for en-US is not used for en.
			return !_customManagers.TryGetValue(culture, out IResourceManager manager) ? null : manager;
		}

		private T GetWithFallback<T>(CultureInfo culture, Func<IResourceManager, T> call) {
			if (!UseCustomManager()) {
				return call(_baseManager);
			}
			IResourceManager customManager = GetCustomManager(culture);
			if (customManager == null) {
				return call(_baseManager);
			}
			T result = call(customManager);
			// A null custom result triggers a second call on the base manager, so one lookup can
			// reach both managers.
			return result != null ? result : call(_baseManager);
		}

		public object GetObject(string objectName, CultureInfo culture) {
			return GetWithFallback(culture, manager => manager.GetObject(objectName, culture));
		}

		public object GetObject(string objectName) {
			CultureInfo culture = GeneralResourceStorage.CurrentCulture;
			return GetWithFallback(culture, manager => manager.GetObject(objectName));
		}

		public object GetObjectWithCultureFallback(string objectName, CultureInfo culture) {
			return GetWithFallback(culture, manager => manager.GetObjectWithCultureFallback(objectName, culture));
		}

		public string GetString(string itemName, CultureInfo culture) {
			return GetWithFallback(culture, manager => manager.GetString(itemName, culture));
		}

		public string GetString(string itemName) {
			CultureInfo culture = GeneralResourceStorage.CurrentCulture;
			return GetWithFallback(culture, manager => manager.GetString(itemName));
		}

		public string GetStringWithCultureFallback(string itemName, CultureInfo culture) {
			return GetWithFallback(culture, manager => manager.GetStringWithCultureFallback(itemName, culture));
		}

		public ResourceSet GetResourceSet(CultureInfo culture, bool createIfNotExist, bool tryParents) {
			return GetWithFallback(culture, manager => manager.GetResourceSet(culture, createIfNotExist, tryParents));
		}

		public void ReleaseAllResources() {
			// Custom managers are released even when the feature is off.
			foreach (IResourceManager manager in _customManagers.Values) {
				manager.ReleaseAllResources();
			}
			_baseManager.ReleaseAllResources();
		}
	}
}
