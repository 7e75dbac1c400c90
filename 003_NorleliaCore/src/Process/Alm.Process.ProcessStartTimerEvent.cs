namespace Norlelia.Core.Process
{
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;

	/// <summary>
	/// Represents the execution of the timer start event of the process.
	/// </summary>
	public class ProcessStartTimerEvent : ProcessFlowElement
	{
		protected override bool InternalExecute(ProcessExecutingContext context) {
			// The global setting decides whether the execution page opens when a timer starts the
			// process.
			Owner.ShowExecutionPage = GlobalAppSettings.ShowProcessExecutionPageAfterTimer;
			return base.InternalExecute(context);
		}
	}
}
