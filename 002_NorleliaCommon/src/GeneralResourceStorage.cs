namespace Norlelia.Common
{
	using System;
	using System.Collections.Concurrent;
	using System.Collections.Generic;
	using System.Globalization;
	using System.IO;
	using System.Threading;
	using Norlelia.Common.ResourceManagers;

	#region Class: GeneralResourceStorage

	/// <summary>
	/// The process-wide resources: the known cultures, the default (primary) culture, the current
	/// culture and the resource managers by name, read from the files of the resource directory.
	/// </summary>
	public static class GeneralResourceStorage
	{

		#region Fields: Private

		private static readonly object _lock = new object();
		private static readonly ConcurrentDictionary<string, IResourceManager> _managers =
			new ConcurrentDictionary<string, IResourceManager>(StringComparer.OrdinalIgnoreCase);
		private static List<CultureInfo> _cultures = new List<CultureInfo>();
		private static CultureInfo _defCulture = new CultureInfo("en-US");

		[ThreadStatic]
		private static CultureInfo _currentCulture;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Directory of the resource files; set by <see cref="Initialize"/>.
		/// </summary>
		public static string ResourceDirectory { get; set; }

		/// <summary>
		/// The default (primary) culture: the one a value falls back to. en-US until set.
		/// </summary>
		public static CultureInfo DefCulture => _defCulture;

		/// <summary>
		/// Identifier of the default culture.
		/// </summary>
		public static Guid DefCultureId { get; private set; }

		/// <summary>
		/// Culture of the current thread's work; the default culture until set.
		/// </summary>
		public static CultureInfo CurrentCulture {
			get { return _currentCulture ?? DefCulture; }
			set { _currentCulture = value; }
		}

		/// <summary>
		/// The known cultures, in the order they were added.
		/// </summary>
		public static IList<CultureInfo> Cultures => _cultures;

		/// <summary>
		/// Gives the resource manager of a name to values that have no resource storage of their own;
		/// <see cref="GetManager"/> until replaced.
		/// </summary>
		public static Func<string, IResourceManager> ResourceManagerResolver { get; set; } = GetManager;

		#endregion

		#region Methods: Private

		private static string GetResourceDirectory(ResourceGeneralSettingsSection settings) {
			try {
				return settings.ResourceDirectory;
			} catch (NullReferenceException) {
				// No entry assembly (e.g. in a web host): the application's own folder is used.
				return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Reads the cultures, the primary culture and the resource directory from <paramref name="sectionGroup"/>.
		/// </summary>
		public static void Initialize(ResourceConfigurationSectionGroup sectionGroup) {
			ValidateUtilities.CheckArgumentNull(sectionGroup, nameof(sectionGroup));
			var cultures = new List<CultureInfo>();
			foreach (ResourceCultureSectionElement element in sectionGroup.CulturesSection.Cultures) {
				cultures.Add(new CultureInfo(element.Name));
			}
			ResourceGeneralSettingsSection settings = sectionGroup.GeneralSettingsSection;
			lock (_lock) {
				_cultures = cultures;
				if (settings != null) {
					ResourceDirectory = GetResourceDirectory(settings);
					if (!string.IsNullOrEmpty(settings.PrimaryCulture)) {
						_defCulture = new CultureInfo(settings.PrimaryCulture);
					}
				}
				_managers.Clear();
			}
		}

		/// <summary>
		/// Sets the default culture and its identifier.
		/// </summary>
		public static void SetDefCulture(Guid cultureId, CultureInfo culture) {
			ValidateUtilities.CheckArgumentNull(culture, nameof(culture));
			_defCulture = culture;
			DefCultureId = cultureId;
		}

		/// <summary>
		/// Sets the current culture; with <paramref name="setThreadCulture"/> also the cultures of the
		/// current thread.
		/// </summary>
		public static void SetCurentCulture(CultureInfo culture, bool setThreadCulture) {
			ValidateUtilities.CheckArgumentNull(culture, nameof(culture));
			CurrentCulture = culture;
			if (setThreadCulture) {
				Thread.CurrentThread.CurrentCulture = culture;
				Thread.CurrentThread.CurrentUICulture = culture;
			}
		}

		/// <summary>
		/// Adds the cultures that are not known yet.
		/// </summary>
		public static void AddCultureInfo(IEnumerable<CultureInfo> cultures) {
			ValidateUtilities.CheckArgumentNull(cultures, nameof(cultures));
			lock (_lock) {
				var result = new List<CultureInfo>(_cultures);
				foreach (CultureInfo culture in cultures) {
					if (!result.Contains(culture)) {
						result.Add(culture);
					}
				}
				_cultures = result;
			}
		}

		/// <summary>
		/// Forgets the known cultures.
		/// </summary>
		public static void ClearCultureCache() {
			lock (_lock) {
				_cultures = new List<CultureInfo>();
			}
		}

		/// <summary>
		/// Returns the known culture named <paramref name="name"/>; null when it is not known.
		/// </summary>
		public static CultureInfo FindCulture(string name) {
			foreach (CultureInfo culture in _cultures) {
				if (string.Equals(culture.Name, name, StringComparison.OrdinalIgnoreCase)) {
					return culture;
				}
			}
			return null;
		}

		/// <summary>
		/// Returns the resource manager named <paramref name="managerName"/>: the one over its files in
		/// <see cref="ResourceDirectory"/>, or, when there are none, a <see cref="DefaultResourceManager"/>
		/// that answers every string with its name.
		/// </summary>
		public static IResourceManager GetManager(string managerName) {
			ValidateUtilities.CheckArgumentNullOrEmpty(managerName, nameof(managerName));
			return _managers.GetOrAdd(managerName, name =>
				FileResourceManagerFactory.Create(ResourceDirectory, name) ?? new DefaultResourceManager());
		}

		/// <summary>
		/// Forgets the resource manager named <paramref name="managerName"/>, so that the next
		/// <see cref="GetManager"/> reads its files again.
		/// </summary>
		public static void RemoveManager(string managerName) {
			if (_managers.TryRemove(managerName, out IResourceManager manager)) {
				manager.ReleaseAllResources();
			}
		}

		/// <summary>
		/// Returns the object <paramref name="resourceName"/> of the manager <paramref name="managerName"/>
		/// in the current culture (falling back to other cultures).
		/// </summary>
		public static object GetObject(string managerName, string resourceName) {
			return GetManager(managerName).GetObject(resourceName);
		}

		/// <summary>
		/// Gets the object <paramref name="resourceName"/> of the manager <paramref name="managerName"/>;
		/// false when there is none.
		/// </summary>
		public static bool TryGetObject(string managerName, string resourceName, out object result) {
			// The default manager stands for a manager without resource files: it holds no objects (under Mono
			// its base GetObject fails with ArgumentNullException instead of MissingManifestResourceException).
			if (GetManager(managerName) is DefaultResourceManager) {
				result = null;
				return false;
			}
			try {
				result = GetObject(managerName, resourceName);
			} catch (System.Resources.MissingManifestResourceException) {
				result = null;
			}
			return result != null;
		}

		#endregion

	}

	#endregion

}
