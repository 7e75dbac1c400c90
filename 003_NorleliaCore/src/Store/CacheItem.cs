/*
 * Serializable holder that wraps one arbitrary cached value.
 */
namespace Norlelia.Core.Store
{
	using System;

	[Serializable]
	public class CacheItem
	{
		public object Value { get; set; }
	}

}
