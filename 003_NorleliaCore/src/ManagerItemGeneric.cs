/*
 * Typed layer over the non-generic manager contracts. IManagerItem<TInstance> and IManager<TItem,
 * TInstance> redeclare the instance and lookup members with new and typed returns. An implementer
 * must still provide the object-typed members they hide. IManagerItemInstance lets an instance
 * point back to its manager item and manager.
 */
namespace Norlelia.Core
{
	#region Interface: IManagerItemInstance

	public interface IManagerItemInstance {

		#region Properties: Public

		IManagerItem ManagerItem { get; set; }

		IManager Manager { get; }

		#endregion
	}

	#endregion

	#region Interface: IManagerItem<TInstance>

	public interface IManagerItem<TInstance> : IManagerItem where TInstance : class {
		#region Properties: Public

		new TInstance Instance { get; set; }
		new TInstance SafeInstance { get; set; }

		#endregion
	}

	#endregion

	#region Interface: IManager<TItem, TInstance>

	public interface IManager<TItem, TInstance> : IManager where TItem : IManagerItem<TInstance>
		where TInstance : class {

		#region Methods: Public

		/// <summary>
		/// Only these eight lookups are retyped; GetItemByRealUId, GetItems and Clear keep their
		/// non-generic signatures.
		/// </summary>
		new TItem FindItemByUId(System.Guid uid);
		new TItem GetItemByUId(System.Guid uid);
		new TItem FindItemByName(string name);
		new TItem GetItemByName(string name);
		new TInstance FindInstanceByUId(System.Guid uid);
		new TInstance GetInstanceByUId(System.Guid uid);
		new TInstance FindInstanceByName(string name);
		new TInstance GetInstanceByName(string name);

		#endregion
	}

	#endregion
}
