/*
 * Gives the two directions for converting a column between text and lookup.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum ModifyLookupColumnDirectionType
	{
		TextToLookup,
		LookupToText
	}
}
