namespace Norlelia.Core.Process
{
	using System;

	#region Interface: IProcessExecutionDataProvider

	/// <summary>
	/// Collects the execution data of the process elements that wait for the user while it is open
	/// (from <see cref="ProcessInteractionManager.CollectExecutionData"/> until disposed).
	/// </summary>
	public interface IProcessExecutionDataProvider : IDisposable
	{

		/// <summary>
		/// Returns the execution data collected so far as a JSON array.
		/// </summary>
		string GetExecutionData();

	}

	#endregion

}
