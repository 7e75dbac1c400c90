/*
 * A data store that can also list the keys it holds.
 */
namespace Norlelia.Core.Store
{
	using System.Collections.Generic;

	public interface IDataStore : IBaseStore
	{
		IEnumerable<string> Keys { get; }
	}
}
