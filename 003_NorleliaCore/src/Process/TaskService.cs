/*
 * Executes process work delivered by a message queue and reports results on the same queue. The
 * constructor checks settings and queue, subscribes to the queue's ReceiveMessage event and keeps
 * the state service that loads process component sets. Each received item is dispatched by type:
 * gateway-condition checks are evaluated and answered with a new item, failure items are written
 * to the process log, and other items execute the named flow element and then save the set's
 * properties. Loading a set also subscribes to its executed event, which sends a Completed item
 * after each successful execution.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using System.Security.Principal;
	using System.Threading;
	using System.Web.Security;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Store;

	public class TaskService
	{

		#region Constructors: Public

		/// <summary>
		/// A null queue is caught in Initialize, after the settings checks, so the constructor
		/// throws before FlowEngineStateService is set.
		/// </summary>
		public TaskService(IMessageQueueManagerItem messageQueueManagerItem, TaskServiceSettings taskServiceSettings) {
			_messageQueue = messageQueueManagerItem;
			if (taskServiceSettings == null) {
				throw new ArgumentNullOrEmptyException("taskServiceSettings");
			}
			if (taskServiceSettings.FlowEngineStateService == null) {
				throw new NullOrEmptyException("FlowEngineStateService");
			}
			Initialize(messageQueueManagerItem);
			FlowEngineStateService = taskServiceSettings.FlowEngineStateService;   
		}
		#endregion

		#region Properties: Private
		
		private IProcessComponentSetStateService _flowEngineStateService;

		private IProcessComponentSetStateService FlowEngineStateService {
			get {
				return _flowEngineStateService;
			}
			set {
				_flowEngineStateService = value;
			}
		}

		#endregion

		#region Methods: Private

		private readonly IMessageQueueManagerItem _messageQueue;
		private IPrincipal _internalPrincipal;

		private void Initialize(IMessageQueueManagerItem messageQueueManagerItem) {
			if (messageQueueManagerItem == null) {
				throw new ArgumentNullOrEmptyException("messageQueueManagerItem");
			}
			// One principal with a session name ending in a new GUID is made per service instance
			// and applied to threads that handle messages without a platform principal.
			_internalPrincipal = new NorleliaPrincipal(new GenericIdentity(string.Empty), new string[] { }, 
					"SystemSession" + Guid.NewGuid());
			messageQueueManagerItem.ReceiveMessage += ReceiveMessage;
		}

		private ProcessComponentSet GetProcessComponentSet(Guid processComponentSetUId) {
			ProcessComponentSet processComponentSet = FlowEngineStateService.GetProcessComponentSet(processComponentSetUId);
			// Subscribe removes the handler before adding it, so a set loaded for many messages
			// still has one handler from this service and each execution is reported once.
			Subscribe(processComponentSet);
			return processComponentSet;
		}

		private void ReceiveMessage (TaskServiceQueueItem taskServiceQueueItem) {
			// Done first so everything run for this message, including the culture lookup, sees a
			// platform principal.
			SpecifyThreadProperties();
			if (taskServiceQueueItem.UId.IsEmpty()) {
				throw new ArgumentNullOrEmptyException("taskServiceQueueItem.UId");
			}
			ProcessComponentSet processComponentSet = GetProcessComponentSet(taskServiceQueueItem.UId);
			ProcessEngineUtilities.SpecifyCurrentCulture(processComponentSet.UserConnection);
			if (taskServiceQueueItem.Type == TaskServiceQueueItemType.CheckGatewayConditions) {
				LinkedList<Tuple<Guid, String, bool>> resultConditions = GetGatewayResultConditions(processComponentSet, 
						taskServiceQueueItem);
				// No condition held, so no reply is sent.
				if (resultConditions.Count == 0) {
					return;
				}
				SendGatewayResultConditions(taskServiceQueueItem, resultConditions);
			} else if (taskServiceQueueItem.Type == TaskServiceQueueItemType.Failed) {
				WriteErrorToProcessLog(taskServiceQueueItem, processComponentSet);
			} else {
				// Execution comes before persisting state; if Execute throws, WritePropertiesData
				// does not run.
				processComponentSet.Execute(taskServiceQueueItem.FlowElementName);
				processComponentSet.WritePropertiesData();
			}
		}

		private void WriteErrorToProcessLog(TaskServiceQueueItem queueItem, ProcessComponentSet process) {
			Guid processElementUId = queueItem.FlowElementUId;
			ProcessFlowElement processFlowElement = process.FindFlowElementBySchemaElementUId(processElementUId);
			// When the failing element is not found, the previous element takes the log entry.
			if (processFlowElement == null) {
				processElementUId = queueItem.PreviousFlowElementUId;
				processFlowElement = process.GetFlowElementBySchemaElementUId(processElementUId);
			}
			processFlowElement.WriteErrorToProcessLog(process.UserConnection, queueItem.ErrorMessage);
		}

		private LinkedList<Tuple<Guid, string, bool>> GetGatewayResultConditions(
			ProcessComponentSet processComponentSet, TaskServiceQueueItem taskServiceQueueItem) {
			var result = new LinkedList<Tuple<Guid, string, bool>>();
			ProcessParameterValueProvider parameterValueProvider = processComponentSet.ParameterValueProvider;
			// Conditions already marked true in Item3 are kept unevaluated and never stop the
			// loop. Under Exclusive the first expression that evaluates true ends it. Example: (a,
			// true), (b, false but its expression is true), (c, false) gives a and b, and c is
			// never evaluated.
			foreach (Tuple<Guid, string, bool> gatewayCondition in taskServiceQueueItem.GatewayConditions) {
				if (gatewayCondition.Item3) {
					result.AddLast(gatewayCondition);
				} else {
					string expressionText = gatewayCondition.Item2;
					if (parameterValueProvider.EvalExpression<bool>(expressionText)) {
						var resultCondition = new Tuple<Guid, string, bool>(
							gatewayCondition.Item1, expressionText, true);
						result.AddLast(resultCondition);
						if (taskServiceQueueItem.EvalStrategy == ConditionEvalStrategy.Exclusive) {
							break;
						}
					}
				}
			}
			return result;
		}

		private void SendGatewayResultConditions(TaskServiceQueueItem taskServiceQueueItem,
				LinkedList<Tuple<Guid, string, bool>> resultConditions) {
			// The reply carries only the conditions that held; EvalStrategy,
			// PreviousFlowElementUId and ErrorMessage keep their defaults.
			var resultTaskServiceQueueItem = new TaskServiceQueueItem {
				Result = true,
				UId = taskServiceQueueItem.UId,
				SchemaId = taskServiceQueueItem.SchemaId,
				FlowElementUId = taskServiceQueueItem.FlowElementUId,
				FlowElementName = taskServiceQueueItem.FlowElementName,
				Type = TaskServiceQueueItemType.CheckGatewayConditions,
				GatewayConditions = resultConditions
			};
			_messageQueue.Send(resultTaskServiceQueueItem);
		}

		private void SpecifyThreadProperties() {
			// An existing platform principal is kept; any other is replaced.
			if (!(Thread.CurrentPrincipal is NorleliaPrincipal)) {
				Thread.CurrentPrincipal = _internalPrincipal;
			}
		}

		private void ProcessFlowElementExecuted(object sender, ProcessActivityAfterEventArgs args) {
			// Failed executions and processes that are done or cancelled send nothing.
			if (!args.Result) {
				return;
			}
			Process process = args.Context.Process;
			if (process.Status == ProcessStatus.Done || process.Status == ProcessStatus.Cancelled) {
				return;
			}
			Schema processSchema = process.Schema;
			// SenderName is the name the executing element put on the context, as the throw events
			// set it to their own Name.
			var taskServiceQueueItem = new TaskServiceQueueItem {
				FlowElementName = args.Context.SenderName,
				Result = args.Result,
				UId = process.UId,
				SchemaId = processSchema.Id,
				Type = TaskServiceQueueItemType.Completed
			};
			_messageQueue.Send(taskServiceQueueItem);
		}

		#endregion

		#region Methods: Internal

		internal void Subscribe(ProcessComponentSet processComponentSet) {
			processComponentSet.ProcessFlowElementExecuted -= ProcessFlowElementExecuted;
			processComponentSet.ProcessFlowElementExecuted += ProcessFlowElementExecuted;
		}

		#endregion

	}
}
