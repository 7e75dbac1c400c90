namespace Norlelia.Core.Process
{
	using System;
	using System.Collections;
	using System.Collections.Generic;

	/// <summary>
	/// Drives running process elements by UId.
	/// </summary>
	interface IProcessFlowElementDispatcher
	{
		/// <summary>
		/// Returns all currently running (the progress of the execution does not stop due to the wait
		/// for the corresponding actions) in the current process of elements of the calculated type.
		/// </summary>		
		IEnumerable<TFlowElement> GetRunningElements<TFlowElement>() where TFlowElement : ProcessFlowElement;

		/// <summary>
		/// Completes execution of the process element with specified identifier.
		/// </summary>
		/// <param name="elementUIds">The identifiers of process elements for ending their execution.</param>
		void CompleteActivityExecution(IEnumerable<Guid> elementUIds, params object[] parameters);

		/// <summary>
		/// Cancels execution of the process element with specified uId.
		/// </summary>
		/// <param name="elementUIds">The identifiers of process elements for cancellation their execution.</param>
		/// <param name="parameters">The additional information contains reason of cancellation</param>
		void CancelActivityExecution(IEnumerable<Guid> elementUIds, params object[] parameters);
	}
}
