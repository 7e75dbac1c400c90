/*
 * Internal contract for responses that carry process execution data as JsonRaw.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Core.ServiceModelContract;

	internal interface IResponseWithProcessExecutionData
	{
		JsonRaw ProcessExecutionData { get; set; }
	}
}
