/*
 * Rebuilds a client unit schema's dependency collection from a name-to-schema-UId dictionary. For
 * each dependency it asks the user connection's managers whether the target is an entity schema or
 * a client unit schema, and records the matching manager name.
 */
namespace Norlelia.Nui.ServiceModel.Extensions
{
	using System;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	public static class CoreClientUnitSchemaDependencyCollection
	{
		/// <summary>
		/// Looks the UId up only in the entity schema manager. Any UId not found there, including
		/// one that exists nowhere, is attributed to the client unit schema manager.
		/// </summary>
		private static string GetDependencySchemaManagerName(Guid schemaUId, UserConnection userConnection) {
			var entitySchemaManager = userConnection.EntitySchemaManager;
			var clientUnitSchemaManager = userConnection.ClientUnitSchemaManager;
			var entitySchemaItem = entitySchemaManager.FindItemByUId(schemaUId);
			return entitySchemaItem == null
				? clientUnitSchemaManager.Name
				: entitySchemaManager.Name;
		}

		/// <summary>
		/// Clears the collection first, so the dictionary fully replaces earlier content. Entries
		/// with a null value are skipped. A malformed UId string makes the Guid constructor throw,
		/// and entries added before the failure remain.
		/// </summary>
		public static void LoadFromDictionary(this ClientUnitSchemaDependencyCollection source,
				System.Collections.Generic.Dictionary<string, string> dictionary, UserConnection userConnection) {
			source.Clear();
			foreach (var clientUnitSchemaDependency in dictionary) {
				var schemaUIdString = clientUnitSchemaDependency.Value;
				if (schemaUIdString == null) {
					continue;
				}
				// UId and RealUId share one fresh Guid, while Id gets a separate one.
				var uid = Guid.NewGuid();
				var schemaUid = new Guid(schemaUIdString);
				source.Add(new ClientUnitSchemaDependency {
					Id = Guid.NewGuid(),
					UId = uid,
					RealUId = uid,
					Name = clientUnitSchemaDependency.Key,
					SchemaUId = schemaUid,
					ManagerName = GetDependencySchemaManagerName(schemaUid, userConnection)
				});
			}
		}
	}
}
