/*
 * Lists the lifecycle states of a process; Inactive has value zero, so an unset status reads as
 * Inactive.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessStatus
	{
		Inactive,
		Running,
		Done,
		Error,
		Cancelled,
	}
}
