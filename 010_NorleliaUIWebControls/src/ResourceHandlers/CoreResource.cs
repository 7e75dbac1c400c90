/*
 * Fetches a core UI resource file by name from a base location: the client core URL when one is
 * set, otherwise the UI resource directory from the application's resource configuration. Paths
 * starting with HTTP are downloaded, and local paths are resolved and must stay inside the base
 * directory. The identity string and a relative URL built from an MD5 hash of the content let
 * callers cache and version the file.
 */
namespace Norlelia.UI.WebControls.ResourceHandlers
{
	#region Usings

	using System;
	using System.IO;
	using Common;
	using Core;
	using UI.WebControls.Controls;

	#endregion

	#region Class: CoreResource

	public class CoreResource : BaseResourceFetcher
	{
		private readonly string _interfaceResourcesDirectory;

		private readonly string _coreResourceName;

		public CoreResource(AppConnection appConnection, string coreResourceName) {
			if (appConnection == null) {
				throw new ArgumentNullException("appConnection");
			}
			_interfaceResourcesDirectory = GetUIResourceDirectory(appConnection);

			_coreResourceName = coreResourceName;
		}

		public override bool IsCacheable {
			get { return true; }
		}

		/// <summary>
		/// The URL gets exactly one trailing slash and the directory a backslash, so the resource
		/// name can be appended directly.
		/// </summary>
		private static string GetUIResourceDirectory(AppConnection appConnection) {
			string coreUrl = ScriptManager.GetClientCoreUrl();
			if (!string.IsNullOrEmpty(coreUrl)) {
				return coreUrl.TrimEnd('/') + "/";
			}
			ResourceConfigurationSectionGroup resourceConfigurationSectionGroup =
				(ResourceConfigurationSectionGroup)appConnection.AppSettings.ResourcesConfigurationSectionGroup;

			return resourceConfigurationSectionGroup.GeneralSettingsSection.UIResourceDirectory + "\\";
		}

		public override byte[] Fetch() {
			string resourcePath = _interfaceResourcesDirectory + _coreResourceName;
			// The prefix test is case-insensitive through ToUpper, and https addresses match it
			// too.
			byte[] coreResource = resourcePath.ToUpper().StartsWith("HTTP") ?
				new System.Net.WebClient().DownloadData(resourcePath) : File.ReadAllBytes(GetLocalResourcePath(resourcePath));
		return coreResource;
		}

		/// <summary>
		/// Both paths are normalized before comparison, so a name such as ..\x that climbs out of
		/// the directory throws ArgumentException instead of being read.
		/// </summary>
		private string GetLocalResourcePath(string resourcePath) {
			string baseDirectory = Path.GetFullPath(_interfaceResourcesDirectory);
			string fullPath = Path.GetFullPath(resourcePath);
			if (!fullPath.StartsWith(baseDirectory, StringComparison.OrdinalIgnoreCase)) {
				throw new ArgumentException("Resource path is outside of the resource directory.", "resourcePath");
			}
			return fullPath;
		}

		public override string GetResourceUniqueIdentity() {
			return "core-resource:" + _coreResourceName;
		}

		public string GetResourceRelativeUrl() {
			return GetResourceRelativeUrl("/core");
		}

		/// <summary>
		/// Fetches and hashes the content on every call. For example, base /core, hash h and name
		/// a.js give /core/h/a.js.
		/// </summary>
		public string GetResourceRelativeUrl(string baseUrl) {
			string resourceHash = FileUtilities.GetMD5Hash(Fetch());
			return baseUrl + (baseUrl.EndsWith("/") ? string.Empty : "/") + resourceHash + "/" + _coreResourceName;
		}
	}
	#endregion
}
