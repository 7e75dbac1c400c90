/*
 * Turns .NET resource sets into JavaScript that registers a string list in the client's
 * Ext.StringList, caching the text per manager name and culture. A culture with no resource set
 * falls back to its parent cultures down to the invariant culture, where a missing set throws. The
 * single instance reads managers through a wrapper over the static general resource storage, and
 * that wrapper can also evict a manager.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Resources;
using Norlelia.Common;

namespace Norlelia.Core
{
	#region Class: GeneralResourceStorageWrapper

	internal class GeneralResourceStorageWrapper : IResourceStorage
	{

		#region Methods: Public

		public IResourceManager GetManager(string managerName) {
			return GeneralResourceStorage.GetManager(managerName);
		}

		public void Invalidate(string managerName) {
			GeneralResourceStorage.RemoveManager(managerName);
		}

		#endregion
	}

	#endregion

	#region Class: ClientStringListManager

	/// <summary>
	/// Управляет кодом клиентских строковых списков в приложении.
	/// </summary>
	public sealed class ClientStringListManager
	{

		#region Fields: Private

		/// <summary>
		/// Maps the part of a manager name before its last segment to the JavaScript prefix. Any
		/// other prefix makes the dictionary indexer throw KeyNotFoundException.
		/// </summary>
		private static readonly Dictionary<string, string> _namesMap = new Dictionary<string, string> {
				{"Norlelia.UI.WebControls", "WC"},
				{"Norlelia.WebApp", "WebApp"}};
		/// <summary>
		/// The outer map is concurrent, while each per-manager map is a plain Dictionary accessed
		/// only under a lock on itself.
		/// </summary>
		private readonly IDictionary<string, IDictionary<CultureInfo, string>> _managers =
			new ConcurrentDictionary<string, IDictionary<CultureInfo, string>>();
		private readonly IResourceStorage _resourceStorage;
		private static ClientStringListManager _instance;
		private static readonly object _syncRoot = new object();

		#endregion

		#region Constructors: Private

		private ClientStringListManager(IResourceStorage resourceStorage) {
			_resourceStorage = resourceStorage;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Takes the lock on every read, so only one instance is ever created, even under
		/// concurrent first access.
		/// </summary>
		public static ClientStringListManager Instance {
			get {
				lock (_syncRoot) {
					return _instance ?? (_instance = new ClientStringListManager(new GeneralResourceStorageWrapper()));
				}
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Checks the cache first. Otherwise it asks for this culture's resource set without parent
		/// fallback and, if there is none, recurses to the parent culture. The found text is cached
		/// under each culture passed through. For example, with only an invariant set, a "de-DE"
		/// request caches the same text under invariant, "de" and "de-DE".
		/// </summary>
		private static string InternalGetResource(IDictionary<CultureInfo, string> dictionary, CultureInfo cultureInfo,
			IResourceManager resourceManager, string stringListPrefix, string stringListName) {
			string value;
			if (dictionary.TryGetValue(cultureInfo, out value)) {
				return value;
			}
			var resourceSet = resourceManager.GetResourceSet(cultureInfo, true, false);
			if (resourceSet == null) {
				if (Equals(cultureInfo, CultureInfo.InvariantCulture)) {
					throw new ItemNotFoundException(
						new LocalizableString("Norlelia.Core", "ClientStringListManager.Exception.ClientStringListNotFound"), stringListName);
				}
				value = InternalGetResource(dictionary, cultureInfo.Parent,
					resourceManager, stringListPrefix, stringListName);
			} else {
				value = BuildClientString(stringListPrefix, stringListName, resourceSet);
			}
			dictionary.Add(cultureInfo, value);
			return value;
		}

		/// <summary>
		/// Создает код строкового списка.
		/// </summary>
		/// <param name="stringListPrefix">Префикс строкового списка.</param>
		/// <param name="stringListName">Имя строкового списка.</param>
		/// <param name="resourceSet">Набор строковых ресурсов.</param>
		/// <returns>Код строкового списка.</returns>
		private static string BuildClientString(string stringListPrefix, string stringListName, ResourceSet resourceSet) {
			// For one entry with key "a" and value "b", the output ends with
			// add("a",{name:"a",value:"b"}). With several entries it ends with
			// addAll({...},{...}), entries separated by commas. An empty set yields only the
			// collection declaration.
			using (var stringBuilder = new AdaptiveStringBuilder("CSLM.jsContent")) {
				stringBuilder.Append("Ext.StringList['", stringListPrefix, ".", stringListName, "']=",
					"new Ext.util.MixedCollection(false,function(item){return item.id;});");
				var entries = resourceSet.Cast<DictionaryEntry>().ToList();
				if (entries.Count == 0) {
					return stringBuilder.ToString();
				}
				stringBuilder.Append("Ext.StringList['", stringListPrefix, ".", stringListName, "'].",
					entries.Count == 1 ? "add(" : "addAll(");
				var format = entries.Count == 1 ? @"""{1}"",{0}" : "{0}";
				for (var i = 0; i < entries.Count; i++) {
					if (i > 0) {
						stringBuilder.Append(",");
					}
					var entry = entries[i];
					stringBuilder.Append(string.Format(format, FormatOneEntry(entry), entry.Key));
				}
				stringBuilder.Append(");");
				return stringBuilder.ToString();
			}
		}

		/// <summary>
		/// Only the value is escaped for JavaScript; the key is inserted as it stands.
		/// </summary>
		private static string FormatOneEntry(DictionaryEntry entry) {
			return string.Format(CultureInfo.InvariantCulture, @"{{name:""{0}"",value:""{1}""}}",
				entry.Key, StringUtilities.FormatForJavaScript(entry.Value.ToString()));
		}

		#endregion

		#region Methods: Public

		public string GetStringList(string managerName, CultureInfo cultureInfo) {
			if (managerName == null) {
				throw new ArgumentNullException("managerName");
			}
			if (cultureInfo == null) {
				throw new ArgumentNullException("cultureInfo");
			}
			IDictionary<CultureInfo, string> dictionary;
			// Double-checked creation: the unlocked read serves the common case, and the re-check
			// under the lock keeps two threads from adding the same manager.
			if (!_managers.TryGetValue(managerName, out dictionary)) {
				lock (_managers) {
					if (!_managers.TryGetValue(managerName, out dictionary)) {
						dictionary = new Dictionary<CultureInfo, string>();
						_managers.Add(managerName, dictionary);
					}
				}
			}
			// Locking the per-manager map serializes lookup and building for that manager, so
			// InternalGetResource's Add calls never race.
			lock (dictionary) {
				string cacheValue;
				if (dictionary.TryGetValue(cultureInfo, out cacheValue)) {
					return cacheValue;
				}
				var resourceManager = _resourceStorage.GetManager(managerName);
				// For "Norlelia.WebApp.Foo" the list name is "Foo" and the prefix key is
				// "Norlelia.WebApp", which maps to "WebApp"; a name with no dot would make this
				// substring fail.
				var stringListName = StringUtilities.RightOfRightmostOf(managerName, '.');
				var stringListPrefix = _namesMap[managerName.Substring(0, managerName.LastIndexOf(stringListName) - 1)];
				return InternalGetResource(dictionary, cultureInfo, resourceManager, stringListPrefix, stringListName);
			}
		}

		#endregion
	}

	#endregion

}
