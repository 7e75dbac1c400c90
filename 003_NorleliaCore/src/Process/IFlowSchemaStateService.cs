/*
 * Stores flow schemas by id and flow visitors by process UId, on top of the parameter store it
 * extends; FindFlowVisitor also needs the flow schema.
 */
namespace Norlelia.Core.Process
{
	using System;

	public interface IFlowSchemaStateService : IProcessParameterStore
	{
		FlowSchema FindFlowSchema(Guid schemaId);

		FlowSchema GetFlowSchema(Guid schemaId);

		FlowVisitor FindFlowVisitor(Guid processUId, FlowSchema flowSchema);

		void SaveFlowSchema(FlowSchema flowSchema);

		void SaveFlowVisitor(FlowVisitor flowVisitor);

		void RemoveFlowSchema(Guid flowSchemaId);

		void RemoveFlowVisitor(Guid processUId);
	}
}
