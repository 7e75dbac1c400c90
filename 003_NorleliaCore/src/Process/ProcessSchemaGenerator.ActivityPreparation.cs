/*
 * Builds C# source text, one line at a time, for the runtime class of a process schema. Each
 * helper handles one kind of flow node and appends statements to caller-owned string collections
 * that become generated method bodies. The processQueueMethodBody lines set context.SenderName and
 * call the node's Execute. The executedMethodBody lines route control afterwards, either by
 * enqueuing element names on e.Context.QueueTasks or by adding them to ActivatedEventElements so a
 * later message or signal can fire them. The throwEventMethodBody lines are case labels keyed by
 * message or signal, and prepareStartMethodBody arms start events, so the same element names link
 * all four bodies at run time.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Text;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.CodeGeneration;
using Norlelia.Core.Factories;
using Norlelia.Core.Process;

namespace Norlelia.Core.Process
{
	#region Class: ProcessSchemaGenerator

	public partial class ProcessSchemaGenerator : SchemaCodeGenerator<ProcessSchema>
	{

		#region Methods: Private

		/// <summary>
		/// Returns a boolean expression that is true when the activity's chosen results share at
		/// least one Guid with the results this conditional flow accepts for that activity. For
		/// example, activity Task1 and flow Flow1 give
		/// Count(Intersect(DeserializeObject&lt;Collection&lt;Guid&gt;&gt;(Task1.ResultDecisions),
		/// Flow1.ProcessActivitiesSelectedResults[&lt;Task1 UId literal&gt;])) != 0.
		/// </summary>
		private string GenerateConditionalFlowIntersectExpression(ProcessSchemaActivity processActivity,
				ProcessSchemaConditionalFlow conditionalFlow) {
			// The LINQ calls are written as fully qualified static calls, so the generated file
			// does not need a using System.Linq directive; JsonConvert and Collection are left
			// unqualified and must already be in scope there.
			var sb = new StringBuilder(@"System.Linq.Enumerable.Count(System.Linq.Enumerable.Intersect(");
			sb.Append(@"JsonConvert.DeserializeObject<Collection<Guid>>(");
			sb.AppendFormat("{0}.ResultDecisions", processActivity.Name);
			sb.AppendFormat("), {0}.ProcessActivitiesSelectedResults", conditionalFlow.Name);
			// The selected-results lookup is keyed by the activity's UId, rendered as a C# literal
			// by GeneratorUtilities.GenerateValue.
			sb.AppendFormat("[{0}]", GeneratorUtilities.GenerateValue(processActivity.UId));
			sb.Append(")) != 0");
			return sb.ToString();
		}

		/// <summary>
		/// Emits the routing that runs after flowNode executes, handling each target node in turn.
		/// A conditional outgoing flow from an activity opens an if block, and the branch that
		/// enqueues or arms the matching target closes it.
		/// </summary>
		private void PrepareNextFlowNodeActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
				Collection<string> executedMethodBody) {
			// Set when an if for a conditional flow has been opened and not yet closed; each
			// routing branch below closes the block and clears the flag.
			var isActivityConditionalFlow = false;
			foreach (var nextFlowNode in schema.GetTargetFlowNodes(flowNode.UId)) {
				var nextFlowNodeType = nextFlowNode.GetType();
				var nextParallelGatewayType = typeof(ProcessSchemaParallelGateway);
				// Only activities wrap a target in its conditional flow's expression; for other
				// sources the target is routed unconditionally.
				if (flowNode is ProcessSchemaActivity) {
					foreach (var sequenceFlow in flowNode.Outgoings) {
						if (sequenceFlow.FlowType == ProcessSchemaEditSequenceFlowType.Conditional) {
							if (sequenceFlow.TargetRefUId.Equals(nextFlowNode.UId)) {
								isActivityConditionalFlow = true;
								executedMethodBody.Add("\t\t\tif (" + GenerateConditionalFlowExpression(sequenceFlow) + ") {");
							}
						}
					}
				}
				// This runs once per target, so a catch event fed by an event-based gateway emits
				// one CancelNonexecutedEvents call per target, naming itself as the event that
				// won.
				if (flowNode is ProcessSchemaIntermediateCatchSignalEvent || flowNode is ProcessSchemaIntermediateCatchTimerEvent) {
					foreach (var parentFlowNode in schema.GetSourceFlowNodes(flowNode.UId)) {
						if (parentFlowNode is ProcessSchemaEventBasedGateway) {
							executedMethodBody.Add("\t\t\t" + parentFlowNode.Name +
								".CancelNonexecutedEvents(\"" + flowNode.Name + "\");");
						}
					}
				}
				// These comparisons are exact runtime types, so subclasses do not match; only the
				// script task check uses is and also accepts derived types.
				if (nextFlowNodeType == typeof(ProcessSchemaUserTask) ||
						nextFlowNodeType == typeof(ProcessSchemaToken) ||
						nextFlowNodeType == typeof(ProcessSchemaSubProcess) ||
						nextFlowNodeType == typeof(ProcessSchemaEventSubProcess) ||
						nextFlowNode is ProcessSchemaScriptTask ||
						nextFlowNodeType == typeof(ProcessSchemaEndEvent) ||
						nextFlowNodeType == typeof(ProcessSchemaTerminateEvent) ||
						nextFlowNodeType == typeof(ProcessSchemaServiceTask) ||
						nextFlowNodeType == typeof(ProcessSchemaExclusiveGateway) ||
						nextFlowNodeType == typeof(ProcessSchemaInclusiveGateway) ||
						nextFlowNodeType == typeof(ProcessSchemaIntermediateThrowSignalEvent) ||
						nextFlowNodeType == typeof(ProcessSchemaIntermediateThrowMessageEvent)) {
					// Targets of parallel, exclusive and inclusive gateways get nothing here,
					// because those gateways emit their own routing in their Prepare...Activity
					// methods.
					if (flowNode.GetType() != nextParallelGatewayType &&
							flowNode.GetType() != typeof(ProcessSchemaExclusiveGateway) &&
							flowNode.GetType() != typeof(ProcessSchemaInclusiveGateway)) {
						executedMethodBody.Add(string.Format("\t\t\te.Context.QueueTasks.Enqueue(\"{0}\");", nextFlowNode.Name));
						if (isActivityConditionalFlow) {
							executedMethodBody.Add("\t\t\t\tbreak;");
							executedMethodBody.Add("\t\t\t}");
							isActivityConditionalFlow = false;
						}
					}
				} else if (nextFlowNodeType == nextParallelGatewayType && flowNode.GetType() != nextParallelGatewayType) {
					// A parallel gateway can be reached by several incoming branches, so the
					// Contains guard keeps it from being queued more than once while it waits for
					// the others.
					executedMethodBody.Add("\t\t\tif (!e.Context.QueueTasks.Contains(\"" + nextFlowNode.Name + "\")) {");
					executedMethodBody.Add(string.Format("\t\t\t\te.Context.QueueTasks.Enqueue(\"{0}\");", nextFlowNode.Name));
					executedMethodBody.Add("\t\t\t}");
					if (isActivityConditionalFlow) {
						executedMethodBody.Add("\t\t\t\tbreak;");
						executedMethodBody.Add("\t\t\t}");
						isActivityConditionalFlow = false;
					}
				} else if (nextFlowNodeType == typeof(ProcessSchemaEventBasedGateway)) {
					// An event-based gateway target is queued directly; its own Execute and
					// PrepareEventBasedGatewayActivity then arm the catch events behind it.
					executedMethodBody.Add("\t\t\te.Context.QueueTasks.Enqueue(\"" + nextFlowNode.Name + "\");");
					if (isActivityConditionalFlow) {
						executedMethodBody.Add("\t\t\t\tbreak;");
						executedMethodBody.Add("\t\t\t}");
						isActivityConditionalFlow = false;
					}
				} else if (nextFlowNodeType == typeof(ProcessSchemaEndEvent)) {
					executedMethodBody.Add(string.Format("\t\t\te.Context.QueueTasks.Enqueue(\"{0}\");", nextFlowNode.Name));
					if (isActivityConditionalFlow) {
						executedMethodBody.Add("\t\t\t\tbreak;");
						executedMethodBody.Add("\t\t\t}");
						isActivityConditionalFlow = false;
					}
				} else if (nextFlowNodeType == typeof(ProcessSchemaTerminateEvent)) {
					executedMethodBody.Add(string.Format("\t\t\te.Context.QueueTasks.Enqueue(\"{0}\");", nextFlowNode.Name));
					if (isActivityConditionalFlow) {
						executedMethodBody.Add("\t\t\t\tbreak;");
						executedMethodBody.Add("\t\t\t}");
						isActivityConditionalFlow = false;
					}
				} else {
					// Any target not matched above is routed only if it is an intermediate catch
					// signal, timer or message event; other node types produce no line at all.
					var nextIntermediateCatchSignalEventNode = nextFlowNode as ProcessSchemaIntermediateCatchSignalEvent;
					if (nextIntermediateCatchSignalEventNode != null) {
						PrepareNextIntermediateCatchSignalEvent(flowNode, nextIntermediateCatchSignalEventNode,
							executedMethodBody, isActivityConditionalFlow);
					} else {
						var nextIntermediateCatchTimerEventNode = nextFlowNode as ProcessSchemaIntermediateCatchTimerEvent;
						if (nextIntermediateCatchTimerEventNode != null) {
							PrepareNextIntermediateCatchTimerEvent(flowNode, nextIntermediateCatchTimerEventNode,
								executedMethodBody, isActivityConditionalFlow);
						} else {
							var nextIntermediateCatchMessageEventNode = nextFlowNode as ProcessSchemaIntermediateCatchMessageEvent;
							if (nextIntermediateCatchMessageEventNode != null) {
								PrepareNextIntermediateCatchMessageEvent(flowNode, nextIntermediateCatchMessageEventNode,
									executedMethodBody, isActivityConditionalFlow);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Arms a message catch event that follows flowNode, so the later message case in
		/// throwEventMethodBody can fire it.
		/// </summary>
		private void PrepareNextIntermediateCatchMessageEvent(ProcessSchemaFlowNode flowNode, 
				ProcessSchemaIntermediateCatchMessageEvent nextFlowNode, Collection<string> executedMethodBody, 
				bool isActivityConditionalFlow) {
			// Gateways arm their own message targets in their own Prepare...Activity methods, so
			// nothing is emitted for them here.
			if (flowNode.GetType() == typeof(ProcessSchemaParallelGateway) ||
					flowNode.GetType() == typeof(ProcessSchemaExclusiveGateway) ||
					flowNode.GetType() == typeof(ProcessSchemaInclusiveGateway) ||
					flowNode.GetType() == typeof(ProcessSchemaEventBasedGateway)) {
				return;
			}
			// The Contains guard keeps the name in the activated set only once when several
			// branches arrive at the same catch event.
			executedMethodBody.Add("\t\t\tif (!ActivatedEventElements.Contains(\"" + nextFlowNode.Name + "\")) {");
			executedMethodBody.Add("\t\t\t\tActivatedEventElements.Add(\"" + nextFlowNode.Name + "\");");
			executedMethodBody.Add("\t\t\t}");
			// Closes the if opened by PrepareNextFlowNodeActivity for a conditional flow into this
			// event.
			if (isActivityConditionalFlow) {
				executedMethodBody.Add("\t\t\t}");
			}
		}

		/// <summary>
		/// Emits the dispatch for a service task: it records the sender, copies the service
		/// settings onto the generated element, then runs it. flowNode must be a
		/// ProcessSchemaServiceTask, or the cast throws InvalidCastException.
		/// </summary>
		private void PrepareServiceTaskActivity(ProcessSchemaFlowNode flowNode, 
				Collection<string> processQueueMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";",
				flowNode.Name));
			var serviceTaskNode = (ProcessSchemaServiceTask)flowNode;
			processQueueMethodBody.Add(string.Format("\t\t{0}.WSDLUrl = \"{1}\";", flowNode.Name, serviceTaskNode.WSDLUrl));
			processQueueMethodBody.Add(string.Format("\t\t{0}.WebService = \"{1}\";", flowNode.Name, 
				serviceTaskNode.WebService));
			processQueueMethodBody.Add(string.Format("\t\t{0}.WebMethod = \"{1}\";", flowNode.Name, 
				serviceTaskNode.WebMethod));
			// WebMethodParameters is inserted as a raw C# expression without quotes, unlike the
			// string settings above, and is emitted only when it is not blank.
			if (!string.IsNullOrWhiteSpace(serviceTaskNode.WebMethodParameters)) {
				processQueueMethodBody.Add("\t\t" + flowNode.Name + ".WebMethodParameters = " +
					serviceTaskNode.WebMethodParameters + ";");
			}
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
		}

		/// <summary>
		/// A subprocess is executed like any other node, and its outgoing flows are then routed the
		/// same way as an exclusive gateway's.
		/// </summary>
		private void PrepareSubProcessActivity(ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody, Collection<string> executedMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";",
				flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			PrepareExclusiveGatewayMerginBehaviour(flowNode, executedMethodBody);
		}

		/// <summary>
		/// Emits the dispatch for an intermediate message catch event, plus a case in the
		/// throw-event switch keyed by its Message text.
		/// </summary>
		private void PrepareIntermediateCatchMessageEventActivity(ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody, Collection<string> throwEventMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			var eventNode = (ProcessSchemaIntermediateCatchMessageEvent)flowNode;
			throwEventMethodBody.Add("\t\tcase \"" + eventNode.Message + "\":");
			ProcessSchemaFlowNode eventBasedGatewayNode = null;
			// An event with no incoming flows is enqueued on every matching message; with incoming
			// flows it fires only while it is armed.
			var hasIncomings = eventNode.Incomings.Count > 0;
			foreach (var incoming in eventNode.Incomings) {
				if (incoming.SourceRef is ProcessSchemaEventBasedGateway) {
					eventBasedGatewayNode = incoming.SourceRef;
					break;
				}
			}
			// Remove both tests and disarms the event, so a second identical message does not
			// queue it again until a predecessor re-arms it.
			if (hasIncomings) {
				throwEventMethodBody.Add("\t\tif (ActivatedEventElements.Remove(\"" + eventNode.Name + "\")) {");
			}
			// When an event-based gateway feeds this event, the sibling events of that gateway are
			// cancelled because this one fired first.
			if (eventBasedGatewayNode != null) {
				throwEventMethodBody.Add("\t\t\t" + eventBasedGatewayNode.Name + ".CancelNonexecutedEvents(\"" +
					eventNode.Name + "\");");
			}
			throwEventMethodBody.Add("\t\t\tcontext.QueueTasks.Enqueue(\"" + eventNode.Name + "\");");
			if (hasIncomings) {
				throwEventMethodBody.Add("\t\t}");
			}
			// Closes the case label opened above; every path through this method emits it.
			throwEventMethodBody.Add("\t\tbreak;");
		}

		/// <summary>
		/// Emits the dispatch for a start message event, its throw-event case, and the start-up
		/// line that arms it. The case body uses Contains rather than Remove, so the start event
		/// stays armed and can fire again on each matching message.
		/// </summary>
		private void PrepareStartMessageEventActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody, Collection<string> throwEventMethodBody,
				Collection<string> prepareStartMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			var eventNode = (ProcessSchemaStartMessageEvent)flowNode;
			GenerateThrowEventMethodBody(eventNode, throwEventMethodBody);
			throwEventMethodBody.Add("\t\t\t\tif (ActivatedEventElements.Contains(\"" + eventNode.Name + "\")) {");
			// An interrupting start event drops all queued tasks before queuing itself, so only
			// the event's own path continues.
			if (eventNode.IsInterrupting) {
				throwEventMethodBody.Add("\t\t\t\t" + @"context.QueueTasks.Clear();");
			}
			throwEventMethodBody.Add("\t\t\t\t" + @"context.QueueTasks.Enqueue(""" + eventNode.Name + @""");");
			// A message that contains the parent-schema macro makes the generated case process the
			// queue and return at once; otherwise a return is emitted only if an inherited start
			// event of the same type has the same message.
			if (eventNode.Message.Contains(CodeGenerator.ParentSchemaNameMacros)) {
				throwEventMethodBody.Add("\t\t\t\tProcessQueue(context);");
				throwEventMethodBody.Add("\t\t\t\treturn;");
			} else {
				PrepareOverrideEventActivity(schema, eventNode, eventNode.Message, throwEventMethodBody);
			}
			throwEventMethodBody.Add("\t\t\t" + "}");
			throwEventMethodBody.Add("\t\t\tbreak;");
			// The start-up arming line is the reason the Contains check above can succeed at all.
			prepareStartMethodBody.Add("ActivatedEventElements.Add(\"" + eventNode.Name + "\");");
		}

		/// <summary>
		/// Adds ProcessQueue(context) and return to the current case for each inherited flow
		/// element that has flowNode's runtime type and exactly the same message text
		/// (string.Equals is case-sensitive). It is called with a message from start message events
		/// and with a signal from start signal events.
		/// </summary>
		private void PrepareOverrideEventActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
				string message, Collection<string> throwEventMethodBody) {
			foreach (var inheritedFlowNode in schema.GetFlowElements()) {
				if (inheritedFlowNode.IsInherited && inheritedFlowNode.GetType() == flowNode.GetType()) {
					ProcessSchemaStartMessageEvent inheritStartMessageEvent = (ProcessSchemaStartMessageEvent)inheritedFlowNode;
					if (string.Equals(inheritStartMessageEvent.Message, message)) {
						throwEventMethodBody.Add("\t\t\t\tProcessQueue(context);");
						throwEventMethodBody.Add("\t\t\t\treturn;");
					}
				}
			}
		}

		/// <summary>
		/// A start signal event gets a throw-event case and start-up arming only when
		/// WaitingRandomSignal is set; otherwise it gets just the dispatch lines.
		/// </summary>
		private void PrepareStartSignalEventActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody, Collection<string> throwEventMethodBody,
				Collection<string> prepareStartMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			var eventNode = (ProcessSchemaStartSignalEvent)flowNode;
			// The case is keyed by Signal; as with start messages, Contains keeps the event armed
			// after it fires, and IsInterrupting clears the queue first.
			if (eventNode.WaitingRandomSignal) {
				throwEventMethodBody.Add("\t\tcase \"" + eventNode.Signal + "\":");
				throwEventMethodBody.Add("\t\t\t\t" + @"if (ActivatedEventElements.Contains(" + "\"" + eventNode.Name + "\")"
					+ ") {");
				if (eventNode.IsInterrupting) {
					throwEventMethodBody.Add("\t\t\t\t" + @"context.QueueTasks.Clear();");
				}
				throwEventMethodBody.Add("\t\t\t\t" + @"context.QueueTasks.Enqueue(""" + eventNode.Name + @""");");
				PrepareOverrideEventActivity(schema, eventNode, eventNode.Signal, throwEventMethodBody);
				throwEventMethodBody.Add("\t\t\t" + "}");
				throwEventMethodBody.Add("\t\t\tbreak;");
				prepareStartMethodBody.Add("ActivatedEventElements.Add(\"" + eventNode.Name + "\");");
			}
		}

		/// <summary>
		/// Emits the dispatch for an intermediate signal catch event. A throw-event case is added
		/// only when the event waits for a random signal and the schema is generated as embedded.
		/// </summary>
		private void PrepareIntermediateCatchSignalEventActivity(ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody, Collection<string> throwEventMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			var eventNode = (ProcessSchemaIntermediateCatchSignalEvent)flowNode;
			if (eventNode.WaitingRandomSignal) {
				ProcessSchemaFlowNode eventBasedGatewayNode = null;
				foreach (var incoming in eventNode.Incomings) {
					if (incoming.SourceRef is ProcessSchemaEventBasedGateway) {
						eventBasedGatewayNode = incoming.SourceRef;
						break;
					}
				}
				// The case label uses the event's Message property, not a signal name.
				if (IsEmbeddedProcessSchemaGenerator) {
					throwEventMethodBody.Add("\t\tcase \"" + eventNode.Message + "\":");
					// Behind an event-based gateway the armed name is the gateway's own, since a
					// parallel event-based gateway arms itself, so the case removes that name;
					// otherwise the event removes its own.
					if (eventBasedGatewayNode == null) {
						throwEventMethodBody.Add("\t\t\t" + @"if (ActivatedEventElements.Remove(""" + eventNode.Name + @""")) {");
					} else {
						throwEventMethodBody.Add("\t\t\t" + @"if (ActivatedEventElements.Remove(""" + eventBasedGatewayNode.Name
							+ @""")) {");
					}
					throwEventMethodBody.Add("\t\t\t\t" + @"context.QueueTasks.Enqueue(""" + eventNode.Name + @""");");
					throwEventMethodBody.Add("\t\t\t" + "}");
					throwEventMethodBody.Add("\t\t\tbreak;");
				}
			}
		}

		/// <summary>
		/// Emits the dispatch for a parallel gateway and a join: outgoing targets are released only
		/// once IsAllPreviousFlowElementsExecuted reports every incoming branch done.
		/// </summary>
		private void PrepareParallelGatewayActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody, Collection<string> executedMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			// Each iteration of the loop below appends its lines inside this if block, which is
			// closed after the loop.
			executedMethodBody.Add("\t\t\tif (" + flowNode.Name + ".IsAllPreviousFlowElementsExecuted()) {");
			foreach (var nextFlowNode in schema.GetTargetFlowNodes(flowNode.UId)) {
				// A following parallel gateway has this gateway removed from its
				// IncomingBranchNames, so that gateway's join no longer waits for it; the gateway
				// is still queued by the else branch below.
				if (nextFlowNode.GetType() == typeof(ProcessSchemaParallelGateway)) {
					executedMethodBody.Add("\t\t\t\t" + nextFlowNode.Name + ".IncomingBranchNames.Remove(\"" + flowNode.Name +
						"\");");
				}
				// Message catch events are armed rather than queued, so they wait for their
				// message; every other target is queued to run.
				if (nextFlowNode is ProcessSchemaIntermediateCatchMessageEvent) {
					executedMethodBody.Add("\t\t\t\tActivatedEventElements.Add(\"" + nextFlowNode.Name + "\");");
				} else {
					executedMethodBody.Add("\t\t\t\te.Context.QueueTasks.Enqueue(\"" + nextFlowNode.Name + "\");");
				}
			}
			executedMethodBody.Add("\t\t\t}");
		}

		/// <summary>
		/// Emits exclusive-choice routing for flowNode's outgoing sequence flows, found by scanning
		/// every flow element in the node's schema. Each conditional flow becomes an if block
		/// ending in break;, normal flows are routed unconditionally, and a single default flow is
		/// routed after all of them.
		/// </summary>
		private void PrepareExclusiveGatewayMerginBehaviour(ProcessSchemaFlowNode flowNode, 
				Collection<string> executedMethodBody) {
			var defaultSequenceFlows = new Collection<ProcessSchemaSequenceFlow>();
			foreach (var flowElement in flowNode.ProcessSchema.GetFlowElements()) {
				var sequenceFlow = flowElement as ProcessSchemaSequenceFlow;
				if (sequenceFlow != null) {
					// A Guid-style CompareTo of 0 means the sequence flow starts at this node.
					if (sequenceFlow.SourceRefUId.CompareTo(flowNode.UId) == 0) {
						if (sequenceFlow.FlowType == ProcessSchemaEditSequenceFlowType.Default) {
							defaultSequenceFlows.Add(sequenceFlow);
						} else {
							if (sequenceFlow.FlowType == ProcessSchemaEditSequenceFlowType.Conditional) {
								var conditionExpression = GenerateConditionalFlowExpression(sequenceFlow);
								// An empty condition becomes true, so that branch is always taken
								// if the code reaches it.
								if (string.IsNullOrEmpty(conditionExpression)) {
									conditionExpression = "true";
								}
								executedMethodBody.Add("\t\t\t" + @"if (" + conditionExpression + @") {");
							}
							// Catch events are routed through
							// PrepareExclusiveGatewayCatchSignalMerginBehaviour, which chooses
							// between arming and queuing by event type.
							if (sequenceFlow.TargetRef is ProcessSchemaIntermediateCatchEvent) {
								PrepareExclusiveGatewayCatchSignalMerginBehaviour(sequenceFlow.TargetRef, executedMethodBody);
							} else if (sequenceFlow.TargetRef is ProcessSchemaParallelGateway) {
								executedMethodBody.Add("\t\t\t\t" + @"if (!e.Context.QueueTasks.Contains(""" +
									sequenceFlow.TargetRef.Name + @""")) {");
								executedMethodBody.Add("\t\t\t\t\t" + @"e.Context.QueueTasks.Enqueue(""" + sequenceFlow.TargetRef.Name +
									@""");");
								executedMethodBody.Add("\t\t\t\t" + @"}");
							} else {
								executedMethodBody.Add("\t\t\t\t" + @"e.Context.QueueTasks.Enqueue(""" + sequenceFlow.TargetRef.Name +
									@""");");
							}
							// Every conditional block ends with break;, so the first true
							// condition stops the checks that follow.
							if (sequenceFlow.FlowType == ProcessSchemaEditSequenceFlowType.Conditional) {
								executedMethodBody.Add("\t\t\t\tbreak;");
								executedMethodBody.Add("\t\t\t}");
							}
						}
					}
				}
			}
			// The default flow is used only when exactly one exists; with zero or several, nothing
			// is emitted for it.
			if (defaultSequenceFlows.Count == 1) {
				if (defaultSequenceFlows[0].TargetRef is ProcessSchemaIntermediateCatchEvent) {
					PrepareExclusiveGatewayCatchSignalMerginBehaviour(defaultSequenceFlows[0].TargetRef, executedMethodBody);
				} else {
					executedMethodBody.Add("\t\t\t" + @"e.Context.QueueTasks.Enqueue(""" +
						defaultSequenceFlows[0].TargetRef.Name + @""");");
				}
			}
		}

		/// <summary>
		/// Routes a catch event reached from exclusive routing. Timer events and signal events
		/// outside an embedded schema are queued to run; signal events in an embedded schema and
		/// any other catch events, such as message events, are armed in ActivatedEventElements.
		/// </summary>
		private void PrepareExclusiveGatewayCatchSignalMerginBehaviour(ProcessSchemaFlowNode flowNode, 
				Collection<string> executedMethodBody) {
			var intermediateCatchSignalFlowNode = flowNode as ProcessSchemaIntermediateCatchSignalEvent;
			if (intermediateCatchSignalFlowNode != null) {
				// The line for an embedded schema is emitted with no leading tabs, unlike the
				// other branches.
				if (intermediateCatchSignalFlowNode.ProcessSchema is EmbeddedProcessSchema) {
					executedMethodBody.Add(@"ActivatedEventElements.Add(""" + flowNode.Name + @""");");
				} else {
					executedMethodBody.Add("\t\t\t" + @"e.Context.QueueTasks.Enqueue(""" + flowNode.Name + @""");");
				}
			} else if (flowNode is ProcessSchemaIntermediateCatchTimerEvent) {
				executedMethodBody.Add("\t\t\t" + @"e.Context.QueueTasks.Enqueue(""" + flowNode.Name + @""");");
			} else {
				executedMethodBody.Add("\t\t\t" + @"ActivatedEventElements.Add(""" + flowNode.Name + @""");");
			}
		}

		/// <summary>
		/// An exclusive gateway is dispatched like any other node, and its routing comes entirely
		/// from PrepareExclusiveGatewayMerginBehaviour.
		/// </summary>
		private void PrepareExclusiveGatewayActivity(ProcessSchemaFlowNode flowNode, 
				Collection<string> processQueueMethodBody, Collection<string> executedMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			PrepareExclusiveGatewayMerginBehaviour(flowNode, executedMethodBody);
		}

		/// <summary>
		/// Emits inclusive-choice routing. Unlike the exclusive form there is no break;, so every
		/// flow whose condition is true fires, and the default flow fires only if none did.
		/// </summary>
		private void PrepareInclusiveGatewayActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody, Collection<string> executedMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			var inclusiveGateway = (ProcessSchemaInclusiveGateway)flowNode;
			var defaultSequenceFlows = new Collection<ProcessSchemaSequenceFlow>();
			// The generated local variable is named after the gateway, for example
			// isGateway1ConditionsEvulateted, so two gateways in one method body get distinct
			// variables.
			executedMethodBody.Add("\t\t\tbool is" + inclusiveGateway.Name + "ConditionsEvulateted = false;");
			foreach (var flowElement in schema.GetFlowElements()) {
				var sequenceFlow = flowElement as ProcessSchemaSequenceFlow;
				if (sequenceFlow != null) {
					if (sequenceFlow.SourceRefUId.CompareTo(flowNode.UId) == 0) {
						if (sequenceFlow.FlowType == ProcessSchemaEditSequenceFlowType.Default) {
							defaultSequenceFlows.Add(sequenceFlow);
						} else {
							var conditionExpression = GenerateConditionalFlowExpression(sequenceFlow);
							// A flow with an empty condition gets no if and is routed
							// unconditionally; it also does not set the flag, so the default flow
							// can still fire.
							if (!string.IsNullOrEmpty(conditionExpression)) {
								executedMethodBody.Add("\t\t\tif (" + (string.IsNullOrEmpty(conditionExpression) ?
									"false" : conditionExpression) + ") {");
							}
							if (sequenceFlow.TargetRef is ProcessSchemaIntermediateCatchMessageEvent ||
									sequenceFlow.TargetRef is ProcessSchemaIntermediateCatchSignalEvent) {
								executedMethodBody.Add("\t\t\t\tActivatedEventElements.Add(\"" +
									sequenceFlow.TargetRef.Name + "\");");
							} else {
								executedMethodBody.Add("\t\t\t\te.Context.QueueTasks.Enqueue(\"" +
									sequenceFlow.TargetRef.Name + "\");");
							}
							// Closes the block and sets the flag. For example, with conditions A
							// true and B false and a default D, A fires and D is skipped; if both
							// are false, only D fires.
							if (!string.IsNullOrEmpty(conditionExpression)) {
								executedMethodBody.Add("\t\t\t\tis" + inclusiveGateway.Name + "ConditionsEvulateted = true;");
								executedMethodBody.Add("\t\t\t} ");
							}
						}
					}
				}
			}
			// As in the exclusive form, a default flow is honoured only when exactly one exists.
			if (defaultSequenceFlows.Count == 1) {
				executedMethodBody.Add("\t\t\tif (!is" + inclusiveGateway.Name + "ConditionsEvulateted) {");
				if (defaultSequenceFlows[0].TargetRef is ProcessSchemaIntermediateCatchMessageEvent ||
						defaultSequenceFlows[0].TargetRef is ProcessSchemaIntermediateCatchSignalEvent) {
					executedMethodBody.Add("\t\t\t\tActivatedEventElements.Add(\"" + defaultSequenceFlows[0].TargetRef.Name + "\");");
				} else {
					executedMethodBody.Add("\t\t\t\te.Context.QueueTasks.Enqueue(\"" + defaultSequenceFlows[0].TargetRef.Name + "\");");
				}
				executedMethodBody.Add("\t\t\t} ");
			}
		}

		/// <summary>
		/// Checks an event-based gateway's outgoing flows and then emits its routing. Any failed
		/// check throws InvalidObjectStateException after the two dispatch lines have already been
		/// appended to processQueueMethodBody.
		/// </summary>
		private void PrepareEventBasedGatewayActivity(ProcessSchema schema, ProcessSchemaFlowNode flowNode,
				Collection<string> processQueueMethodBody, Collection<string> executedMethodBody) {
			processQueueMethodBody.Add(string.Format("\t\tcontext.SenderName = \"{0}\";", flowNode.Name));
			processQueueMethodBody.Add(string.Format("\t\tresult = {0}.Execute(context);", flowNode.Name));
			var eventBasedGateway = (ProcessSchemaEventBasedGateway)flowNode;
			// Counts the outgoing sequence flows of this gateway.
			var i = 0;
			foreach (var flowElement in schema.GetFlowElements()) {
				var sequenceFlow = flowElement as ProcessSchemaSequenceFlow;
				if (sequenceFlow != null) {
					if (sequenceFlow.SourceRefUId.CompareTo(flowNode.UId) == 0) {
						i++;
						// Conditions are not allowed on an event-based gateway's flows, because
						// the first catch event to fire chooses the path.
						if (!string.IsNullOrEmpty(sequenceFlow.ConditionExpression)) {
							throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
								"ProcessSchemaGenerator.Exception." + "InvalidSequenceFlowCondition"),
								eventBasedGateway.Name);
						}
						if (!(sequenceFlow.TargetRef is ProcessSchemaIntermediateCatchEvent)) {
							throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
								"ProcessSchemaGenerator.Exception.InvalidTypeConfiguration"),
								eventBasedGateway.Name);
						}
					}
				}
			}
			// At least two outgoing flows are required; zero or one throws
			// InvalidOutgoingFlowNumber.
			if (i < 2) {
				throw new InvalidObjectStateException(new LocalizableString("Norlelia.Core",
					"ProcessSchemaGenerator.Exception.InvalidOutgoingFlowNumber"), flowNode.Name);
			}
			// The parallel type arms the gateway's own name once, and the catch-signal case then
			// removes that name when it fires.
			if (eventBasedGateway.EventGatewayType == ProcessSchemaEventBasedGatewayType.Parallel) {
				executedMethodBody.Add("\t\t\t" + @"if (!ActivatedEventElements.Contains(" + @"""" + eventBasedGateway.Name
					+ @"""" + @")) {");
				executedMethodBody.Add("\t\t\t\t" + @"ActivatedEventElements.Add(""" + eventBasedGateway.Name + @""");");
				executedMethodBody.Add("\t\t\t" + @"}");
			} else {
				// The other type prepares every target: message events are armed to wait for their
				// message, and the other catch events are queued to start waiting. The event that
				// fires first cancels the rest through CancelNonexecutedEvents.
				foreach (var nextFlowNode in schema.GetTargetFlowNodes(flowNode.UId)) {
					if (nextFlowNode is ProcessSchemaIntermediateCatchMessageEvent) {
						executedMethodBody.Add("\t\t\t" + @"ActivatedEventElements.Add(""" + nextFlowNode.Name + @""");");
					} else {
						executedMethodBody.Add("\t\t\t" + @"e.Context.QueueTasks.Enqueue(""" + nextFlowNode.Name + @""");");
					}
				}
			}
		}

		#endregion

	}

	#endregion

}
