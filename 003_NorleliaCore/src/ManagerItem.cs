/*
 * Non-generic contracts for named managers and their items. Each item carries Id, UId and RealUId
 * Guids, a name and a caption, and an instance and a safe instance typed as object, plus a link
 * back to its manager. A manager is set up through Initialize with a provider and a configuration
 * element. It looks items up by UId, RealUId or name, returns instances directly by UId or name,
 * and lists or clears its items.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#region Interface: IManagerItem

	public interface IManagerItem {
		#region Properties: Public

		Guid Id { get; set; }
		Guid UId { get; set; }
		Guid RealUId { get; set; }
		String Name { get; set; }
		LocalizableString Caption { get; set; }
		Object Instance { get; set; }
		Object SafeInstance { get; set; }
		IManager Manager { get; }

		#endregion
	}

	#endregion

	#region Interface: IManager

	public interface IManager {
		#region Properties: Public

		String Name { get; set; }
		ManagerProvider Provider { get; set; }
		Int32 ItemCount { get; }

		#endregion

		#region Methods: Public

		void Initialize(ManagerProvider provider, ManagerProviderConfigurationElement configuration);
		IManagerItem FindItemByUId(Guid uid);
		IManagerItem GetItemByUId(Guid uid);
		/// <summary>
		/// This is the only lookup by RealUId, and it has no Find counterpart.
		/// </summary>
		IManagerItem GetItemByRealUId(Guid itemUId);
		IManagerItem FindItemByName(String name);
		IManagerItem GetItemByName(String name);
		Object FindInstanceByUId(Guid uid);
		Object GetInstanceByUId(Guid uid);
		Object FindInstanceByName(String name);
		Object GetInstanceByName(String name);
		IEnumerable<IManagerItem> GetItems();
		IEnumerable<IManagerItem> GetItems(Predicate<IManagerItem> match);
		void Clear();

		#endregion
	}

	#endregion
}
