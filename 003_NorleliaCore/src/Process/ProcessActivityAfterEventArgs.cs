namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessActivityAfterEventArgs

	/// <summary>
	/// Data of the event raised after a process element was executed.
	/// </summary>
	public class ProcessActivityAfterEventArgs : EventArgs
	{

		#region Constructors: Public

		public ProcessActivityAfterEventArgs(ProcessFlowElement element) {
			Element = element;
			Result = element != null && element.ExecutionResult;
		}

		public ProcessActivityAfterEventArgs(ProcessFlowElement element, ProcessExecutingContext context, bool result) {
			Element = element;
			Context = context;
			Result = result;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The executed element.
		/// </summary>
		public ProcessFlowElement Element { get; private set; }

		/// <summary>
		/// Context of the run the element was executed in.
		/// </summary>
		public ProcessExecutingContext Context { get; private set; }

		/// <summary>
		/// Result of the execution.
		/// </summary>
		public bool Result { get; set; }

		/// <summary>
		/// Identifier of the executed element.
		/// </summary>
		public Guid ElementUId {
			get {
				return Element == null ? Guid.Empty : Element.UId;
			}
		}

		#endregion

	}

	#endregion

}
