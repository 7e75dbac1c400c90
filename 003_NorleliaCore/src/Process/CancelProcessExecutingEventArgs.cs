namespace Norlelia.Core.Process
{
	#region Using

	using System;

	#endregion

	#region Class: CancelProcessExecutingEventArgs

	/// <summary>
	/// Options of the cancellation of a process.
	/// </summary>
	public class CancelProcessExecutingEventArgs : EventArgs
	{

		#region Properties: Public

		/// <summary>
		/// Whether the data of the cancelled process is kept.
		/// </summary>
		public bool MustKeepProcessData { get; set; }

		#endregion

	}

	#endregion

}
