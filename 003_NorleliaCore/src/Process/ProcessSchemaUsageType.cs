/*
 * Gives a process schema's usage level; None has value zero, so an unset field reads as None.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessSchemaUsageType
	{
		None,
		General,
		Advanced
	}
}
