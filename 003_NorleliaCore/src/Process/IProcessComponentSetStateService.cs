/*
 * Stores process component sets by UId alongside flow schemas, on top of the parameter store.
 * Unlike IFlowSchemaStateService, it declares only the removal of flow visitors.
 */
namespace Norlelia.Core.Process
{
	using System;

	public interface IProcessComponentSetStateService : IProcessParameterStore
	{
		ProcessComponentSet FindProcessComponentSet(Guid processComponentSetUId);

		ProcessComponentSet GetProcessComponentSet(Guid processComponentSetUId);

		void SaveProcessComponentSet(ProcessComponentSet processComponentSet);

		FlowSchema FindFlowSchema(Guid schemaId);

		FlowSchema GetFlowSchema(Guid schemaId);

		void SaveFlowSchema(FlowSchema flowSchema);

		void RemoveFlowVisitor(Guid processUId);

		void RemoveProcessComponentSet(Guid processComponentSetUId);
	}
}
