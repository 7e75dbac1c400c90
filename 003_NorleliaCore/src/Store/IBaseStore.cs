/*
 * Base contract of a keyed store: read and write through an indexer, remove a key, and initialize
 * from string parameters.
 */
namespace Norlelia.Core.Store
{
	using System.Collections.Generic;

	public interface IBaseStore
	{
		object this[string key] { get; set; }

		void Initialize(IDictionary<string, string> parameters);

		void Remove(string key);
	}
}
