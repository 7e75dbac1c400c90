/*
 * Extends the execution data contract with a read-only path, usable only inside this assembly.
 */
namespace Norlelia.Core.ServiceModelContract
{
	internal interface IProcessResponseWithProcessExecutionData : IResponseWithProcessExecutionData
	{
		string ExecutionDataPath { get; }
	}
}
