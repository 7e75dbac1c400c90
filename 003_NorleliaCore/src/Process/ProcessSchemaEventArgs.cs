namespace Norlelia.Core.Process
{
	#region Using

	using System;

	#endregion

	#region Class: ProcessSchemaEventArgs

	/// <summary>
	/// Data of an event of the process schema manager about one process schema.
	/// </summary>
	public class ProcessSchemaEventArgs : EventArgs
	{

		#region Constructors: Public

		public ProcessSchemaEventArgs(ProcessSchema process) {
			Process = process;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The process schema the event is about.
		/// </summary>
		public ProcessSchema Process { get; private set; }

		#endregion

	}

	#endregion

}
