/*
 * Adapts a ResourceManager to IResourceManager, checking arguments before each lookup. Overloads
 * that take a culture read straight from the ResourceManager, while the overloads without a
 * culture and the WithCultureFallback ones go through a ResourceFinder; those without a culture
 * use GeneralResourceStorage.CurrentCulture.
 */
using System.Globalization;
using System.Resources;
using Norlelia.Common.ResourceManagers;

namespace Norlelia.Common
{
	internal class CoreResourceManager : IResourceManager
	{
		private readonly ResourceManager _resourceManager;

		public CoreResourceManager(ResourceManager resourceManager) {
			ValidateUtilities.CheckArgumentNull(resourceManager, "resourceManager");
			_resourceManager = resourceManager;
			// BaseName is copied once at construction from the wrapped manager.
			BaseName = _resourceManager.BaseName;
		}

		/// <summary>
		/// The finder is created on first use and then reused; being internal and virtual, it lets
		/// a derived class supply another finder.
		/// </summary>
		internal virtual IResourceFinder ResourceFinder => _resourceFinder ?? (_resourceFinder = new ResourceFinder());
		private IResourceFinder _resourceFinder;

		public string BaseName { get; private set; }

		public object GetObject(string objectName, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNullOrEmpty(objectName, "objectName");
			ValidateUtilities.CheckArgumentNull(culture, "culture");
			return _resourceManager.GetObject(objectName, culture);
		}

		public object GetObject(string objectName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(objectName, "objectName");
			// Same lookup as GetObjectWithCultureFallback, with the culture read from
			// GeneralResourceStorage at call time.
			return ResourceFinder.FindObject(_resourceManager, objectName, GeneralResourceStorage.CurrentCulture);
		}

		public object GetObjectWithCultureFallback(string objectName, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNullOrEmpty(objectName, "objectName");
			ValidateUtilities.CheckArgumentNull(culture, "culture");
			return ResourceFinder.FindObject(_resourceManager, objectName, culture);
		}

		public string GetString(string itemName, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNullOrEmpty(itemName, "itemName");
			ValidateUtilities.CheckArgumentNull(culture, "culture");
			// Bypasses the finder and calls ResourceManager.GetString directly for the given
			// culture.
			return _resourceManager.GetString(itemName, culture);
		}

		public string GetString(string itemName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(itemName, "itemName");
			return ResourceFinder.FindString(_resourceManager, itemName, GeneralResourceStorage.CurrentCulture);
		}

		public string GetStringWithCultureFallback(string itemName, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNullOrEmpty(itemName, "itemName");
			ValidateUtilities.CheckArgumentNull(culture, "culture");
			return ResourceFinder.FindString(_resourceManager, itemName, culture);
		}
			
		public ResourceSet GetResourceSet(CultureInfo culture, bool createIfNotExist, bool tryParents) {
			ValidateUtilities.CheckArgumentNull(culture, "culture");
			return _resourceManager.GetResourceSet(culture, createIfNotExist, tryParents);
		}

		public void ReleaseAllResources() {
			_resourceManager.ReleaseAllResources();
		}
	}
}
