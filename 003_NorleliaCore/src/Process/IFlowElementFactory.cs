/*
 * Creates a FlowElement from a given FlowSchema.
 */
namespace Norlelia.Core.Process
{
	interface IFlowElementFactory
	{
		FlowElement CreateFlowElement(FlowSchema flowSchema);
	}
}
