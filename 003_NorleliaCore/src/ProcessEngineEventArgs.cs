namespace Norlelia.Core
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	#region Class: ProcessEngineEventArgs

	/// <summary>
	/// Represents an instance of the args passed to the "executed" process handlers.
	/// </summary>
	public class ProcessEngineEventArgs : EventArgs
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets the result of the message handling.
		/// </summary>
		public string Message { get; set; }

		/// <summary>
		/// Gets or sets the result of the handler execution.
		/// </summary>
		public bool Result { get; set; }

		/// <summary>
		/// Gets or sets the user connection through which the messsage is being processed.
		/// </summary>
		public UserConnection UserConnection { get; set; }

		#endregion
	}

	#endregion
}
