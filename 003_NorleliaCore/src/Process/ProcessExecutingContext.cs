namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;

	#endregion

	#region Class: ProcessExecutingContext

	/// <summary>
	/// State of one run of a process: the queue of element names to execute next and the event
	/// that started the run.
	/// </summary>
	public class ProcessExecutingContext
	{

		#region Fields: Private

		private readonly Queue<string> _queueTasks = new Queue<string>();

		#endregion

		#region Constructors: Public

		public ProcessExecutingContext() { }

		public ProcessExecutingContext(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// User connection the run goes under.
		/// </summary>
		public UserConnection UserConnection { get; set; }

		/// <summary>
		/// Names of the elements waiting to be executed.
		/// </summary>
		public Queue<string> QueueTasks {
			get {
				return _queueTasks;
			}
		}

		/// <summary>
		/// The process being run.
		/// </summary>
		public Process Process { get; set; }

		/// <summary>
		/// Name of the element that sent the current step.
		/// </summary>
		public string SenderName { get; set; }

		/// <summary>
		/// Arguments of the event that started the run (for example an entity event).
		/// </summary>
		public object ThrowEventArgs { get; set; }

		/// <summary>
		/// Name of the event handler that started the run.
		/// </summary>
		public string EventHandler { get; set; }

		#endregion

	}

	#endregion

}
