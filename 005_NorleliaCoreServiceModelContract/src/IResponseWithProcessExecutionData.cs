namespace Norlelia.Core.ServiceModelContract
{
	/// <summary>
	/// Interface for response with process execution data.
	/// </summary>
	public interface IResponseWithProcessExecutionData
	{
		/// <summary>
		/// Process execution data.
		/// </summary>
		JsonRaw ProcessExecutionData { get; set; }
	}
}
