namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.ObjectModel;

	#endregion

	#region Class: ProcessExclusiveEventBasedGateway

	/// <summary>
	/// Event-based gateway of a compiled process: the process waits at the events after it, and the
	/// first event that comes cancels the others.
	/// </summary>
	public class ProcessExclusiveEventBasedGateway : ProcessFlowElement
	{

		#region Fields: Private

		private Collection<string> _events;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Names of the events after the gateway.
		/// </summary>
		public Collection<string> Events {
			get {
				return _events ?? (_events = new Collection<string>());
			}
			set {
				_events = value;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Stops the process waiting at the events other than <paramref name="executedEventName"/>.
		/// </summary>
		public void CancelNonexecutedEvents(string executedEventName) {
			foreach (string eventName in Events) {
				if (eventName == executedEventName) {
					continue;
				}
				Owner?.ActivatedEventElements.Remove(eventName);
				ProcessFlowElement element = Owner?.FindFlowElementByName(eventName);
				if (element != null && element.Status == ProcessStatus.Running) {
					element.CancelExecuting();
				}
			}
		}

		#endregion

	}

	#endregion

}
