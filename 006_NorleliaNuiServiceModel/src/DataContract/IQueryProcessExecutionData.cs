/*
 * Internal flag telling whether a query asks for process execution data.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	internal interface IQueryProcessExecutionData
	{
		bool IncludeProcessExecutionData { get; }
	}
}
