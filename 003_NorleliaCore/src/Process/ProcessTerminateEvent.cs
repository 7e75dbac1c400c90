/*
 * Marks the whole running process as Done when this element executes, then continues with the base
 * execution.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	#region Class: ProcessTerminateEvent

	public class ProcessTerminateEvent : ProcessFlowElement
	{

		#region Methods: Protected

		protected override bool InternalExecute(ProcessExecutingContext context) {
			context.Process.Status = ProcessStatus.Done;
			return base.InternalExecute(context);
		}

		#endregion

	}

	#endregion
}
