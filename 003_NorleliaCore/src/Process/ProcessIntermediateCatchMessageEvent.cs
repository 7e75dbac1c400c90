namespace Norlelia.Core.Process
{

	#region Class: ProcessIntermediateCatchMessageEvent

	/// <summary>
	/// Intermediate event of a compiled process that waits for a message thrown in the process.
	/// </summary>
	public class ProcessIntermediateCatchMessageEvent : ProcessFlowElement
	{

		#region Properties: Public

		/// <summary>
		/// Message the event waits for.
		/// </summary>
		public string Message { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Goes on when the message was thrown in the process, and waits otherwise.
		/// </summary>
		protected override bool InternalExecute(ProcessExecutingContext context) {
			return Owner != null && Owner.ThrowEvents.Contains(Message);
		}

		#endregion

	}

	#endregion

}
