namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessDescriptor

	/// <summary>
	/// Description of a started process: its identifier and the state it is in.
	/// </summary>
	public class ProcessDescriptor
	{

		#region Properties: Public

		/// <summary>
		/// Identifier of the process instance.
		/// </summary>
		public Guid UId { get; set; }

		/// <summary>
		/// State of the process instance.
		/// </summary>
		public ProcessStatus ProcessStatus { get; set; }

		/// <summary>
		/// Whether the element after the completed one is ready to run.
		/// </summary>
		public bool IsNextElementReady { get; set; }

		/// <summary>
		/// Number of user tasks the process waits for.
		/// </summary>
		public int WaitingUserTasksCount { get; set; }

		/// <summary>
		/// Result values of the process parameters, by parameter name.
		/// </summary>
		public Dictionary<string, object> ResultParameterValues { get; set; }

		#endregion

	}

	#endregion

}
