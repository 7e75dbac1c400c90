/*
 * Lists the sources a column's default value can come from: none, constant, settings, system
 * value, sequence, or default.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaColumnDefSource
	{
		None,
		Const,
		Settings,
		SystemValue,
		Sequence,
		Default
	}
}
