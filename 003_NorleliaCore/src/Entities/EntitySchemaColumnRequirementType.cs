/*
 * Gives the requirement level of a column: none, application level, or database level.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaColumnRequirementType
	{
		None,
		ApplicationLevel,
		DBLevel
	}
}
