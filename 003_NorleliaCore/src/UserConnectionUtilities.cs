namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Store;

	#region Class: UserConnectionUtilities

	/// <summary>
	/// Provides extension methods for the <see cref="UserConnection"/> class.
	/// </summary>
	internal static class UserConnectionUtilities
	{
		#region Method: GetIgnoreSelectRightsSchemaColumns(IEnumerable<string> schemaColumnPaths)

		private static Dictionary<string, IEnumerable<string>> GetIgnoreSelectRightsSchemaColumns(
				IEnumerable<string> schemaColumnPaths) {
			Dictionary<string, IEnumerable<string>> ignoreSelectRightsSchemaList =
				new Dictionary<string, IEnumerable<string>>();
			// Each entry is either "Schema" or "Schema.Column". "Contact.Name" adds Name under
			// Contact; "Contact" alone leaves Contact with an empty list, which means the whole
			// schema is exempt.
			foreach (string schemaColumnPath in schemaColumnPaths) {
				// Only the first dot splits the entry, so "A.B.C" yields schema A and column
				// "B.C".
				int dotIndex = schemaColumnPath.IndexOf('.');
				bool isColumnPath = dotIndex != -1;
				string schemaName = isColumnPath ? schemaColumnPath.Substring(0, dotIndex) : schemaColumnPath;
				string schemaColumnName = isColumnPath ? schemaColumnPath.Substring(dotIndex + 1) : string.Empty;
				if (!ignoreSelectRightsSchemaList.ContainsKey(schemaName)) {
					ignoreSelectRightsSchemaList.Add(schemaName, new List<string>());
				}
				if (schemaColumnName.IsNotNullOrEmpty()) {
					((List<string>)ignoreSelectRightsSchemaList[schemaName]).Add(schemaColumnName);
				}
			}
			return ignoreSelectRightsSchemaList;
		}

		#endregion

		#region Method: GetSessionCacheItemWithRequestDataCaching(this UserConnection source, string name)

		/// <summary>
		/// Reads the value of the session cache and puts it in hash cache of the request.
		/// </summary>
		/// <typeparam name="T">The type of the cache value.</typeparam>
		/// <param name="source">User connection.</param>
		/// <param name="name">Cache key name.</param>
		/// <returns>The value of session cache with the specified name.</returns>
		public static T GetSessionCacheItemWithRequestDataCaching<T>(this UserConnection source, string name)
				where T : class {
			// The per-request store is checked first, then the session cache. A session hit is
			// copied into the request store for later calls in the same request.
			var cacheValue = source.RequestData[name] as T;
			if (cacheValue != null) {
				return cacheValue;
			}
			cacheValue = source.SessionCache.WithLocalCaching()[name] as T;
			// A null result is stored too, so a miss is not cached, and the session is read again
			// on the next call.
			source.RequestData[name] = cacheValue;
			return cacheValue;
		}

		#endregion

		#region Method: SetSessionCacheItemWithRequestDataCaching(this UserConnection source, string name, T value)

		/// <summary>
		/// Puts the value of the session cache in the hash cache of the query.
		/// </summary>
		/// <typeparam name="T">The type of the cache value.</typeparam>
		/// <param name="source">User connection.</param>
		/// <param name="name">Cache key name.</param>
		/// <param name="value">The value of session cache with the specified name.</param>
		public static void SetSessionCacheItemWithRequestDataCaching<T>(this UserConnection source, string name, T value)
				where T : class {
			// Writes to both levels so they stay consistent; SetOrRemoveValue clears the session
			// entry when the value is null.
			source.RequestData[name] = value;
			source.SessionCache.WithLocalCaching().SetOrRemoveValue(name, value);
		}

		#endregion

		#region Method: GetIgnoreSelectRightsSchemaNames(this UserConnection source)

		/// <summary>
		/// Returns names of schemas for which record permissions SELECT should not be applied.
		/// </summary>
		/// <remarks>
		/// The keys are schemas names. The values are names of schemas columns.
		/// If the column names are empty then the record permissions SELECT should not be applied for any column of
		/// the schema.
		/// </remarks>
		/// <param name="source">User connection.</param>
		/// <returns>Schemas names.</returns>
		public static Dictionary<string, IEnumerable<string>> GetIgnoreSelectRightsSchemaNames
				(this UserConnection source) {
			string cacheKey = "IgnoreSelectRightsSchemaList";
			var ignoreColumnsNames = source.GetSessionCacheItemWithRequestDataCaching<string>(cacheKey);
			// A missing session value is loaded from the IgnoreSelectRightsSchemaList setting once
			// per session. An empty setting is cached as the empty string, so it is not reloaded.
			if (ignoreColumnsNames == null) {
				ignoreColumnsNames = source.GetSettingsValue<string>(cacheKey, string.Empty);
				source.SetSessionCacheItemWithRequestDataCaching(cacheKey, ignoreColumnsNames);
			}
			// Returns null rather than an empty dictionary when nothing is configured.
			if (ignoreColumnsNames.IsNullOrEmpty()) {
				return null;
			}
			// Entries are trimmed, so "A; B.C" works.
			return GetIgnoreSelectRightsSchemaColumns(ignoreColumnsNames.Split(';').Select(name => name.Trim())
				.ToList());
		}
		#endregion
	}

	#endregion
}
