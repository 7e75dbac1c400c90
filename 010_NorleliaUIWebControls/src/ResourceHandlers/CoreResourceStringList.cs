namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Resources;
	using System.Text;
	using System.Web;
	using Common;
	using Core;

	/// <summary>
	/// Represents collection of localizable resource strings.
	/// </summary>
	public class CoreResourceStringList : BaseResourceFetcher
	{
		/// <summary>
		/// <see cref="ResourceManager">Resource manager</see> name.
		/// </summary>
		private readonly string _resourceName;

		/// <summary>
		/// Culture of resource.
		/// </summary>
		private readonly CultureInfo _resourceCulture;

		/// <summary>
		/// Creates an instance of <see cref="CoreResourceStringList"/> class.
		/// </summary>
		/// <param name="resourceName"><see cref="ResourceManager">Resource manager</see> name.</param>
		/// <param name="resourceCulture">Culture of resource.</param>
		public CoreResourceStringList(string resourceName, CultureInfo resourceCulture) {
			_resourceName = resourceName;
			_resourceCulture = resourceCulture;
		}

		/// <summary>
		/// <see cref="BaseResourceFetcher.IsCacheable"/>
		/// </summary>
		public override bool IsCacheable {
			get { return true; }
		}

		/// <summary>
		/// Builds the assignments that create each missing parent object of a dotted group, for
		/// example "A.B.C" yields "Norlelia.Resources.A = Norlelia.Resources.A|| {};
		/// Norlelia.Resources.A.B = Norlelia.Resources.A.B|| {};". The last component is skipped
		/// because the caller assigns it.
		/// </summary>
		private string GetDefineParentObjectScript(string key) {
			string objectScript = string.Empty;
			var pathComponents = key.Split('.');
			// A key with no dot needs no parents, so the result is an empty string.
			if (pathComponents.Length > 1) {
				string parentPath = @"Norlelia.Resources";
				for (int i = 0; i < pathComponents.Length - 1; i++) {
					string pathComponent = pathComponents[i];
					string objectPath = parentPath + '.' + pathComponent;
					objectScript += objectPath + " = " + objectPath + @"|| {}; ";
					parentPath = objectPath;
				}
			}
			return objectScript;
		}

		/// <summary>
		/// Splits a key at its last dot into the group (Key) and a script property line (Value),
		/// for example "A.B.Title" gives "A.B" and "\tTitle: '&lt;value&gt;'". A key without a dot
		/// yields an empty group, which the caller skips.
		/// </summary>
		private KeyValuePair<string, string> ParseResourceEntry(string key, string encodedValue) {
			string entryGroup = string.Empty;
			string entryValue = string.Empty;
			int rightMostDotPos = key.LastIndexOf('.');
			if (rightMostDotPos >= 0) {
				entryGroup = key.Substring(0, rightMostDotPos);
				string keyWithoutGroups = key.Substring(rightMostDotPos + 1);
				entryValue = '\t' + keyWithoutGroups + ": '" + encodedValue + "'";
			}
			return new KeyValuePair<string, string>(entryGroup, entryValue);
		}

		/// <summary>
		/// Ordinal sort places equal groups next to each other, which the single pass that writes
		/// the object literals relies on.
		/// </summary>
		private int CompareResourceEntries(KeyValuePair<string, string> entryA, KeyValuePair<string, string> entryB) {
			return string.CompareOrdinal(entryA.Key, entryB.Key);
		}
			/// <summary>
			/// Gets resource data.
			/// </summary>
			/// <returns>Resource data.</returns>
			public override byte[] Fetch() {
				IResourceManager resourceManager = GeneralResourceStorage.ResourceManagerResolver(_resourceName);
				// Only the names are taken from the default culture set; each value is then looked
				// up for the requested culture with fallback.
				ResourceSet resourceSet = resourceManager.GetResourceSet(GeneralResourceStorage.DefCulture, false, true);
				if (resourceSet == null) {
					return null;
				}
				var resourceList = new List<KeyValuePair<string, string>>(50);
				var cultureSettings = new List<KeyValuePair<string, string>>(50);
				IEnumerable<string> resourceNames =
					resourceSet.Cast<DictionaryEntry>().Select(dictionaryEntry => dictionaryEntry.Key.ToString());
				foreach (string name in resourceNames) {
					object resourceObject = resourceManager.GetObjectWithCultureFallback(name, _resourceCulture);
					// The value is script-encoded because it is written inside single quotes in
					// the generated script.
					string value = resourceObject.ToString();
					string encodedValue = HttpUtility.JavaScriptStringEncode(value);
					KeyValuePair<string, string> entry = ParseResourceEntry(name, encodedValue);

					// Если entry.Key пустой, То процесс этой локализуемой строки завершается, и считывается следующая строка
					if (entry.Key == string.Empty) {
						continue;
					}
					// Если сначала шли локализованные строки с ключом "CultureSettings", 
					// а потом все остальные, то сначала всегда будет добавлены локализуемые строки из "CultureSettings", 
					// а потом остальные. Без разницы в каком порядке в ResourcesManager
					if (entry.Key == @"CultureSettings") {
						// CultureSettings entries keep the full key and are written as plain
						// assignments before all other groups, whatever order the resource set
						// returns them in.
						cultureSettings.Add(new KeyValuePair<string, string>(name, encodedValue));
					} else {
						resourceList.Add(entry);
					}
				}
				// A set that holds only CultureSettings or undotted keys produces no script at
				// all.
				if (resourceList.Count == 0) {
					return null;
				}
				resourceList.Sort(CompareResourceEntries);
				var sb = new StringBuilder(resourceList.Count * 50);
				sb.AppendLine(@"var Norlelia = Norlelia || {};");
				sb.AppendLine(@"Norlelia.Resources = Norlelia.Resources || {};");
				sb.AppendLine();
				// The CultureSettings object is always declared, even when no such entries exist.
				sb.AppendLine(@"Norlelia.Resources.CultureSettings = Norlelia.Resources.CultureSettings || {};");
				for (int cultureSettingsIndex = 0; cultureSettingsIndex < cultureSettings.Count; cultureSettingsIndex++) {
					sb.AppendLine(@"Norlelia.Resources." + cultureSettings[cultureSettingsIndex].Key + @" = '" +
					              cultureSettings[cultureSettingsIndex].Value + @"';");
				}
				// The first group is opened before the loop; each later entry either adds a comma
				// to the open literal or closes it and opens a new group.
				string groupName = resourceList[0].Key;
				sb.AppendLine(GetDefineParentObjectScript(groupName));
				sb.AppendLine(@"Norlelia.Resources." + groupName + @" = {");
				sb.Append(resourceList[0].Value);
				for (int resourceIndex = 1; resourceIndex < resourceList.Count; resourceIndex++) {
					if (string.CompareOrdinal(groupName, resourceList[resourceIndex].Key) == 0) {
						sb.AppendLine(@",");
					} else {
						sb.AppendLine();
						sb.AppendLine(@"};");
						groupName = resourceList[resourceIndex].Key;
						sb.AppendLine(GetDefineParentObjectScript(groupName));
						sb.AppendLine(@"Norlelia.Resources." + groupName + @" = {");
					}
					sb.Append(resourceList[resourceIndex].Value);
				}
				sb.AppendLine();
				sb.AppendLine(@"};");
				return Encoding.UTF8.GetBytes(sb.ToString());
			}

		/// <summary>
		/// Returns resource unique identity.
		/// </summary>
		/// <returns>Resource unique identity.</returns>
		public override string GetResourceUniqueIdentity() {
			// The culture name is part of the identity, so each culture gets its own cached copy.
			return _resourceName + _resourceCulture.Name;
		}

		/// <summary>
		/// Returns resource relative url.
		/// </summary>
		/// <returns>Resource url.</returns>
		public string GetResourceRelativeUrl() {
			// The hash of the generated content goes into the url, so the url changes whenever the
			// strings change.
			var md5Hash = FileUtilities.GetMD5Hash(Fetch());
			return "/core-sl/" + md5Hash + "/" + _resourceName;
		}
	}
}
