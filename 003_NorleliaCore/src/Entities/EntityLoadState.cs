/*
 * Gives the load state of an entity: not loaded, partly loaded, or loaded.
 */
using Norlelia.Common;
namespace Norlelia.Core.Entities
{
	public enum EntityLoadState
	{
		NotLoaded,
		PartialLoaded,
		Loaded
	}
}
