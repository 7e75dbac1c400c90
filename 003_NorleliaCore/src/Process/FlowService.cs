/*
 * Runs interpreted processes off a single message queue: ReceiveMessage loads the flow schema
 * named by each message and dispatches on the message type, while CreateVisitor restores or
 * creates the FlowVisitor of the process. The visitor's ElementReached callback sends Execute
 * messages back on the same queue. Visitor state is saved to the state service around every walk.
 * A Completed message removes the element from the visitor's executing set and walks on from it.
 * When nothing is left executing, a running process is marked Done.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	#endregion

	#region Class: FlowService

	/// <summary>
	/// Drives interpreted processes: it receives the messages of the flow queue (a process started,
	/// an element completed, the conditions of a gateway worked out), walks the flow schema with the
	/// visitor of the process and sends the elements reached to be executed.
	/// </summary>
	public class FlowService : IDisposable
	{

		#region Fields: Private

		/// <summary>
		/// The same queue is both listened to and sent on.
		/// </summary>
		private readonly IMessageQueueManagerItem _flowQueue;
		private readonly IFlowSchemaStateService _stateService;

		#endregion

		#region Constructors: Public

		public FlowService(IMessageQueueManagerItem flowQueue, IFlowSchemaStateService flowSchemaStateService) {
			ValidateUtilities.CheckArgumentNull(flowQueue, "flowQueue");
			ValidateUtilities.CheckArgumentNull(flowSchemaStateService, "flowSchemaStateService");
			_flowQueue = flowQueue;
			_stateService = flowSchemaStateService;
			// The queue holds this handler until Dispose detaches it.
			_flowQueue.ReceiveMessage += ReceiveMessage;
		}

		#endregion

		#region Methods: Private

		private FlowVisitor CreateVisitor(TaskServiceQueueItem item, FlowSchema flowSchema) {
			// These assignments run on restored visitors too, because Serialize keeps only
			// ProcessUId and ExecutingElements.
			FlowVisitor visitor = _stateService.FindFlowVisitor(item.UId, flowSchema) ?? new FlowVisitor(_stateService) {
				ProcessUId = item.UId
			};
			visitor.FlowSchema = flowSchema;
			visitor.FlowService = this;
			// Captures the incoming item, so each Execute message keeps its UId and SchemaId.
			visitor.ElementReached = (element, previous) => SendExecuteMessage(item, element, previous);
			return visitor;
		}

		private void SendExecuteMessage(TaskServiceQueueItem sourceItem, FlowElement element, FlowElement previous) {
			_flowQueue.Send(new TaskServiceQueueItem {
				UId = sourceItem.UId,
				SchemaId = sourceItem.SchemaId,
				FlowElementUId = element.UId,
				FlowElementName = element.Name,
				PreviousFlowElementUId = previous == null ? Guid.Empty : previous.UId,
				Type = TaskServiceQueueItemType.Execute
			});
		}

		private void OnStart(TaskServiceQueueItem item, FlowSchema flowSchema) {
			FlowVisitor visitor = CreateVisitor(item, flowSchema);
			// Saving before the walk lets a message handled during Accept find this visitor. The
			// second save records the elements that Visit added.
			_stateService.SaveFlowVisitor(visitor);
			flowSchema.Accept(visitor);
			_stateService.SaveFlowVisitor(visitor);
		}

		private void CompleteProcessIfFinished(FlowVisitor visitor) {
			// Any element still awaiting completion means the process is not finished.
			if (visitor.ExecutingElements.Any()) {
				return;
			}
			// Status changes only when the state service also implements the component-set
			// interface.
			var componentSetStateService = _stateService as IProcessComponentSetStateService;
			ProcessComponentSet process = componentSetStateService?.FindProcessComponentSet(visitor.ProcessUId);
			// Only a Running process becomes Done; any other status is left unchanged.
			if (process != null && process.Status == ProcessStatus.Running) {
				process.Status = ProcessStatus.Done;
				componentSetStateService.SaveProcessComponentSet(process);
			}
		}

		private void OnCompleted(TaskServiceQueueItem item, FlowSchema flowSchema) {
			FlowVisitor visitor = CreateVisitor(item, flowSchema);
			// The name leaves the executing set before the walk, so its successors can be reached
			// without it counting as running.
			visitor.Complete(item.FlowElementName);
			_stateService.SaveFlowVisitor(visitor);
			FlowElement element = flowSchema.FindFlowElement(item.FlowElementName);
			if (element != null) {
				element = flowSchema.GetFlowElementInstance(element);
				// An instance that already has a store keeps it.
				element.ParameterStore = element.ParameterStore ?? _stateService;
				element.FlowService = this;
				element.Accept(visitor);
			}
			_stateService.SaveFlowVisitor(visitor);
			CompleteProcessIfFinished(visitor);
		}

		private void OnGatewayConditionsChecked(TaskServiceQueueItem item, FlowSchema flowSchema) {
			FlowVisitor visitor = CreateVisitor(item, flowSchema);
			// The cast throws InvalidCastException if the element is not a FlowConditionalGateway.
			var gateway = (FlowConditionalGateway)flowSchema.GetFlowElementInstance(
				flowSchema.GetFlowElement(item.FlowElementUId));
			gateway.ParameterStore = gateway.ParameterStore ?? _stateService;
			gateway.FlowService = this;
			// Item1 is the flow UId and Item3 is the chosen flag; UIds with no flow are dropped.
			// For example, (A, true) and (B, false) leave only A.
			gateway.ResultSequenceFlows = item.GatewayConditions
				.Where(condition => condition.Item3)
				.Select(condition => flowSchema.FindSequenceFlow(condition.Item1))
				.Where(sequenceFlow => sequenceFlow != null)
				.ToList();
			gateway.Accept(visitor, null);
			_stateService.SaveFlowVisitor(visitor);
		}

		private void ReceiveMessage(TaskServiceQueueItem item) {
			FlowSchema flowSchema = _stateService.FindFlowSchema(item.SchemaId);
			// Messages for an unknown schema are dropped without error.
			if (flowSchema == null) {
				return;
			}
			switch (item.Type) {
				case TaskServiceQueueItemType.Start:
					OnStart(item, flowSchema);
					break;
				case TaskServiceQueueItemType.Completed:
					OnCompleted(item, flowSchema);
					break;
				case TaskServiceQueueItemType.CheckGatewayConditions:
					OnGatewayConditionsChecked(item, flowSchema);
					break;
				case TaskServiceQueueItemType.Terminate:
					// Other message types fall through the switch and are ignored.
					_stateService.RemoveFlowVisitor(item.UId);
					break;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Stops receiving the messages of the flow queue.
		/// </summary>
		public void Dispose() {
			_flowQueue.ReceiveMessage -= ReceiveMessage;
		}

		/// <summary>
		/// Asks for the conditions of the sequence flows of a gateway to be worked out by the
		/// process; the answer comes back as a message and the gateway goes on with the flows whose
		/// conditions hold.
		/// </summary>
		public virtual void SendCheckGatewayConditionsMessage(FlowConditionalGateway gateway,
				IEnumerable<SequenceFlow> sequenceFlows, ConditionEvalStrategy evalStrategy, Guid processUId) {
			// Each tuple holds the flow UId, its expression, and whether the gateway already lists
			// that flow among its results.
			var conditions = new LinkedList<Tuple<Guid, string, bool>>();
			foreach (SequenceFlow sequenceFlow in sequenceFlows) {
				bool isChosen = gateway.ResultSequenceFlows.Contains(sequenceFlow);
				conditions.AddLast(new Tuple<Guid, string, bool>(sequenceFlow.UId, sequenceFlow.ExpressionText, isChosen));
			}
			// When this message comes back on the queue, OnGatewayConditionsChecked handles it.
			_flowQueue.Send(new TaskServiceQueueItem {
				UId = processUId,
				SchemaId = gateway.FlowSchema.SchemaId,
				FlowElementUId = gateway.UId,
				FlowElementName = gateway.Name,
				GatewayConditions = conditions,
				EvalStrategy = evalStrategy,
				Type = TaskServiceQueueItemType.CheckGatewayConditions
			});
		}

		#endregion

	}

	#endregion

}
