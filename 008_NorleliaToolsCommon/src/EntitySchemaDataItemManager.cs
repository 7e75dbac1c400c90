/*
 * Caches entity schema items by identifier, fetching a missing one through the connection's user
 * service and storing it so later lookups skip the service call.
 */
namespace Norlelia.Tools.Common
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Core.ServiceModelContract;

	public class EntitySchemaDataItemManager
	{
		private readonly IServiceModelConnection _serviceModelConnection;
		public EntitySchemaDataItemManager(IServiceModelConnection serviceModuleConnection)
		{
			_serviceModelConnection = serviceModuleConnection;
			Items = new Dictionary<Guid, EntitySchemaItem>();
		}

		/// <summary>
		/// Cache keyed by schema item identifier; it starts empty and is filled by
		/// FindEntitySchemaDataItem.
		/// </summary>
		public Dictionary<Guid, EntitySchemaItem> Items { get; set; }

		public IServiceModelConnection ServiceModelConnection {
			get {
				return _serviceModelConnection;
			}
		}

		public EntitySchemaItem FindEntitySchemaDataItem(Guid entitySchemaDataItemUId) {
			if (Items.ContainsKey(entitySchemaDataItemUId)) {
				return Items[entitySchemaDataItemUId];
			}
			EntitySchemaItem item;
			try {
				item = ServiceModelConnection.UserService
					.GetEntitySchema(entitySchemaDataItemUId);
			}
			catch (System.ServiceModel.FaultException) {
				// A service fault yields null and nothing is cached, so the next lookup of this
				// identifier calls the service again.
				return null;
			}
			Items.Add(entitySchemaDataItemUId, item);
			return item;
		}
	}
}
