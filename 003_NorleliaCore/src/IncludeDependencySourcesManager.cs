/*
 * Answers hash and body queries for combined schema sources by schema UId and culture name. The
 * full list of rows is loaded once from the provider and kept in the connection's workspace cache
 * under StoreValueName until ReloadData removes it. A lookup falls back to the default culture and
 * throws when neither culture has a row. One static instance is reused while the connection and
 * the provider type stay the same.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.Store;

	internal class IncludeDependencySourcesManager : IIncludeDependencySourcesManager
	{
		internal const string StoreValueName = "CombinedSourceSchemaDataItems";

		private static IncludeDependencySourcesManager _instance;

		private UserConnection _userConnection;

		private ICombinedSourceSchemaProvider _provider;

		private IncludeDependencySourcesManager(UserConnection userConnection,
			ICombinedSourceSchemaProvider provider) {
			_userConnection = userConnection;
			_provider = provider;
		}

		private Collection<CombinedSourceSchemaDataItem> Data {
			get {
				var collection =
					(Collection<CombinedSourceSchemaDataItem>)_userConnection.WorkspaceCache[StoreValueName];
				if (collection == null) {
					collection = _provider.GetCombinedSchemas(_userConnection);
					_userConnection.WorkspaceCache[StoreValueName] = collection;
				}
				return collection;
			}
		}

		private CombinedSourceSchemaDataItem FindCombinedSourceSchemaDataItem(Guid schemaUId, string cultureName) {
			CombinedSourceSchemaDataItem combiedSchemaDataItem =
				Data.FirstOrDefault(dataItem => dataItem.SchemaUId == schemaUId && dataItem.CultureName.EqualsIgnoreCase(cultureName));
			return combiedSchemaDataItem;
		}

		private CombinedSourceSchemaDataItem GetItem(Guid schemaUId, string cultureName) {
			// Culture names are compared ignoring case. For example, a schema with rows only in
			// the default culture returns that row for any requested culture.
			var item = FindCombinedSourceSchemaDataItem(schemaUId, cultureName) ??
				FindCombinedSourceSchemaDataItem(schemaUId, GeneralResourceStorage.DefCulture.Name);
			if (item == null) {
				throw new NullOrEmptyException(new LocalizableString("Norlelia.Core",
					"IncludeDependencySourcesManager.Exception.SchemaDataIsNullOrEmpty"));
			}
			return item;
		}

		public static IncludeDependencySourcesManager Instance(UserConnection userConnection,
			ICombinedSourceSchemaProvider provider) {
			// A different connection, or a provider of another type, replaces the shared instance.
			// A different provider object of the same type keeps the existing one.
			if (_instance == null || _instance._userConnection != userConnection ||
				_instance._provider.GetType() != provider.GetType()) {
				return _instance = new IncludeDependencySourcesManager(userConnection, provider);
			}
			return _instance;
		}

		public void ReloadData() {
			// Only the cached list is dropped; the next Data access reloads it from the provider.
			_userConnection.WorkspaceCache.Remove(StoreValueName);
		}

		public string GetSchemaHash(Guid schemaUId, string cultureName) {
			CombinedSourceSchemaDataItem item = GetItem(schemaUId, cultureName);
			return item.Hash;
		}

		public string GetSchemaBody(Guid schemaUId, string cultureName) {
			CombinedSourceSchemaDataItem item = GetItem(schemaUId, cultureName);
			return item.BodyRaw;
		}
	}
}
