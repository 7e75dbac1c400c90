/*
 * Names the two set-value actions for a column: set null or set default value.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum SetColumnValueActionType
	{
		SetNull,
		SetDefValue
	}
}
