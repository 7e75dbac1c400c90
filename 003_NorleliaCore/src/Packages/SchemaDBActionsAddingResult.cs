/*
 * Result of adding schema database actions: either added or skipped.
 */
namespace Norlelia.Core.Packages
{

	#region Enum: SchemaDBActionsAddingResult

	public enum SchemaDBActionsAddingResult
	{
		Added,
		Skipped
	}

	#endregion
}
