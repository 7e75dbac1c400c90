namespace Norlelia.Core.Process
{
	using Norlelia.Common;

	/// <summary>
	/// Object designed to throw a signal. When executed, the object sends a signal with a specified name, after which 
	/// the execution of the process is interrupted and the execution transitions to the next element.
	/// </summary>
	public class ProcessThrowSignalEvent : ProcessThrowEvent
	{

		#region Methods: Public

		/// <exclude/>
		public override bool Execute(ProcessExecutingContext context) {
			// The signal is thrown before SenderName is set and before base execution.
			Owner.UserConnection.IProcessEngine.ThrowSignal(context, Message);
			context.SenderName = Name;
			return base.Execute(context);
		}

		#endregion

	}
}
