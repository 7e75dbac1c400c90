/*
 * Typed manager item collection that enumerates only through the non-generic IEnumerable. It
 * offers a count, listing with or without a predicate, lookup and removal by UId or by name, and
 * clearing.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	#region Interface IManagerItemCollection

	public interface IManagerItemCollection<TItem> : IEnumerable {
		#region Properties: Public

		Int32 ItemCount { get; }

		#endregion

		#region Methods: Public

		IEnumerable<TItem> GetItems();
		IEnumerable<TItem> GetItems(Predicate<TItem> match);
		TItem FindByUId(Guid uid);
		TItem GetByUId(Guid uid);
		TItem FindByName(String name);
		TItem GetByName(String name);
		void RemoveItemByUId(Guid uid);
		void RemoveItemByName(String name);
		void Clear();

		#endregion
	}

	#endregion
}
