/*
 * Extension methods that cache contract metadata of user task schemas as JSON text in the
 * workspace cache, with one entry per package and schema pair. A contract is written with Json.NET
 * and read back with DataContractJsonSerializer using simple dictionary format, so it must
 * round-trip between the two serializers. Clearing walks the manager's items and removes each
 * one's entry.
 */
namespace Norlelia.Core.Process
{
	using Newtonsoft.Json;
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Runtime.Serialization.Json;
	using System.Text;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Store;

	public static class ProcessUserTaskSchemaManagerExtension
	{
		private static ICacheStore GetCacheStore(this ProcessUserTaskSchemaManager source,
				UserConnection userConnection) {
			// Wraps the workspace cache with local caching, scoped to the manager's cache group
			// name.
			return userConnection.WorkspaceCache.WithLocalCaching(source.MetaDataContractCacheGroupName);
		}

		private static string GetCacheKey(this ProcessUserTaskSchemaManager source, Guid packageUId, Guid schemaUId) {
			// The "N" format gives 32 hex digits without hyphens; package and schema UIds are
			// passed as the first and second format arguments.
			return string.Format(source.MetaDataContractCacheNameTemplate, packageUId.ToString("N"), schemaUId.ToString("N"));
		}
		private static DataContractJsonSerializer GetDataContractJsonSerializer<T>() {
			return new DataContractJsonSerializer(typeof(T), new DataContractJsonSerializerSettings() { 
				UseSimpleDictionaryFormat = true });
		}
		
		public static void AddContractMetaDataToCache(this ProcessUserTaskSchemaManager source, UserConnection userConnection,
			Guid packageUId, Guid schemaUId, object contract) {
			var cacheKey = GetCacheKey(source, packageUId, schemaUId);
			GetCacheStore(source, userConnection)[cacheKey] = JsonConvert.SerializeObject(contract);
		}

		public static T GetContractMetaDataFromCache<T>(this ProcessUserTaskSchemaManager source, UserConnection userConnection,
			Guid packageUId, Guid schemaUId) {
			var cacheKey = GetCacheKey(source, packageUId, schemaUId);
			var json = GetCacheStore(source, userConnection).GetValue<string>(cacheKey);
			// A missing entry returns default(T), which is null for reference types, rather than
			// throwing.
			if (json == null) {
				return default(T);
			}
			T contract;
			var dataContractJsonSerializer = GetDataContractJsonSerializer<T>();
			using (var memoryStream = new MemoryStream(Encoding.UTF8.GetBytes(json))) {
				contract = (T)dataContractJsonSerializer.ReadObject(memoryStream);
			}
			return contract;
		}

		public static void RemoveContractMetaDataFromCache(this ProcessUserTaskSchemaManager source, UserConnection userConnection,
			Guid packageUId, Guid schemaUId) {
			var cacheKey = GetCacheKey(source, packageUId, schemaUId);
			GetCacheStore(source, userConnection).Remove(cacheKey);
		}

		public static void ClearContractMetaDataCache(this ProcessUserTaskSchemaManager source, UserConnection userConnection) {
			// Only items that GetItems currently returns are cleared, so entries for schemas no
			// longer listed stay in the cache.
			foreach (var element in source.GetItems()) {
				source.RemoveContractMetaDataFromCache(userConnection, element.PackageUId, element.UId);
			}
		}

	}
} 
