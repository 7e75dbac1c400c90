/*
 * A cache store that can also read several keys in one call and report whether it is local.
 */
namespace Norlelia.Core.Store
{
	using System.Collections.Generic;

	public interface ICacheStore : IBaseStore {

		bool IsLocalCache { get; }

		IDictionary<string, object> GetValues(IEnumerable<string> keys);
	}
}
