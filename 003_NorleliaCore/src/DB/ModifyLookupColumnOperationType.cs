/*
 * Names the operations applied to a lookup column: set null, set default value, or set lookup.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum ModifyLookupColumnOperationType
	{
		SetNull,
		SetDefValue,
		SetLookup
	}
}
