/*
 * Exception for a process that a signal started and that then failed: it keeps the process name
 * and wraps the underlying error as its inner exception.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	#endregion

	#region Class: ProcessRunBySignalException

	/// <summary>
	/// Thrown when a process started by a signal cannot run.
	/// </summary>
	[Serializable]
	public class ProcessRunBySignalException : Exception
	{

		#region Constructors: Protected

		/// <summary>
		/// Serialization constructor: it restores only the base exception state.
		/// </summary>
		protected ProcessRunBySignalException(SerializationInfo info, StreamingContext context) : base(info, context) { }

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Builds the message from the inner message, so "Approve" with inner "Timeout" gives: The
		/// process "Approve" started by a signal failed: Timeout. If innerException is null, the
		/// text after the colon is empty.
		/// </summary>
		public ProcessRunBySignalException(string processName, Exception innerException)
			: base(string.Format("The process \"{0}\" started by a signal failed: {1}", processName,
				innerException?.Message), innerException) {
			ProcessName = processName;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the process.
		/// </summary>
		public string ProcessName { get; private set; }

		#endregion

	}

	#endregion

}
