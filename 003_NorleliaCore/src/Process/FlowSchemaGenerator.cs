/*
 * Turns a ProcessSchema into a FlowSchema. Non-flow elements are added at once, with event
 * subprocess contents flattened and flagged. Sequence flows are first collected into groups keyed
 * by source UId and are added only after every element exists. If a group holds a conditional flow
 * and its source is not an "EG" or "IG" gateway, a new exclusive gateway is inserted after the
 * source and the whole group is rerouted to leave from it. Parameter paths and expression
 * parameters found on flows are gathered along the way, and the parameter mappings are attached
 * last.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	public class FlowSchemaGenerator : BaseFlowSchemaGenerator<ProcessSchema>
	{
		#region Class: SequenceFlowGroup

		/// <summary>
		/// Holds the outgoing flows of one source in arrival order, with a flag set once any of
		/// them is "CSF".
		/// </summary>
		private class SequenceFlowGroup
		{
			public bool HasConditionalSequenceFlow { get; set; }

			private readonly LinkedList<SequenceFlow> _sequenceFlows = new LinkedList<SequenceFlow>();
			public LinkedList<SequenceFlow> SequenceFlows => _sequenceFlows;
		}

		#endregion

		#region Constructors: Public

		public FlowSchemaGenerator(ProcessSchema processSchema) : base(processSchema)
		{
		}

		#endregion

		#region Methods: Private

		private void AddSequenceFlow(Dictionary<Guid, SequenceFlowGroup> sequenceFlowGroups, FlowSchema flowSchema,
			ProcessSchemaFlowElement schemaFlowElement)
		{
			SequenceFlow sequenceFlow = schemaFlowElement.CreateSequenceFlowElement(flowSchema);
			SequenceFlowGroup sequenceFlowGroup;
			if (!sequenceFlowGroups.TryGetValue(sequenceFlow.SourceFlowElementUId, out sequenceFlowGroup)) {
				sequenceFlowGroup = new SequenceFlowGroup();
				sequenceFlowGroups.Add(sequenceFlow.SourceFlowElementUId, sequenceFlowGroup);
			}
			// Once the flag is true it stays true for the group.
			sequenceFlowGroup.HasConditionalSequenceFlow = sequenceFlowGroup.HasConditionalSequenceFlow ||
				(sequenceFlow.BpmnElementName == "CSF");
			sequenceFlowGroup.SequenceFlows.AddLast(sequenceFlow);
			// A flow with expression text feeds the extra parameters; only a flow without it
			// contributes its parameter paths.
			if (StringUtilities.IsNotNullOrEmpty(sequenceFlow.ExpressionText)) {
				FillExtraParameters(ExtraProcessParameters, sequenceFlow);
			} else if (!CollectionUtilities.IsNullOrEmpty(sequenceFlow.ParameterPathes)) {
				foreach (string parameterPath in sequenceFlow.ParameterPathes) {
					AddMapPathes(MapPathes, parameterPath);
				}
			}
		}

		private void FillSequenceFlows(FlowSchema flowSchema, Dictionary<Guid, SequenceFlowGroup> sequenceFlowGroups)
		{
			foreach (var entry in sequenceFlowGroups) {
				SequenceFlowGroup sequenceFlowGroup = entry.Value;
				if (sequenceFlowGroup.HasConditionalSequenceFlow) {
					// GetFlowElement throws ItemNotFoundException if the source is missing, which
					// is why flows are held back until all elements are added.
					FlowElement suorceFlowElement = flowSchema.GetFlowElement(entry.Key);
					if (suorceFlowElement.BpmnElementName != "EG" &&
							suorceFlowElement.BpmnElementName != "IG") {
						// Example: a task T with one conditional and one plain outgoing flow ends
						// up with flows T→gateway, gateway→first target and gateway→second target.
						suorceFlowElement = AddFlowExclusiveGateway(flowSchema, entry.Key);
						foreach (SequenceFlow sequenceFlow in sequenceFlowGroup.SequenceFlows) {
							sequenceFlow.SourceFlowElementUId = suorceFlowElement.UId;
							flowSchema.Add(sequenceFlow);
						}
						continue;
					}
				}
				foreach (SequenceFlow sequenceFlow in sequenceFlowGroup.SequenceFlows) {
					flowSchema.Add(sequenceFlow);
				}
			}
		}

		private FlowElement AddFlowExclusiveGateway(FlowSchema flowSchema, Guid sourceFlowElementUId)
		{
			Guid uid = Guid.NewGuid();
			// One GUID text names both the gateway and its incoming flow, while the flow still
			// gets its own new UId.
			string baseName = uid.ToString();
			string name = "ExclusiveGateway" + baseName;
			FlowElement exclusiveGateway = flowSchema.CreateFlowElement(uid, name, "EG");
			flowSchema.Add(exclusiveGateway);
			name = "SequenceFlow" + baseName;
			SequenceFlow sequenceFlow = flowSchema.CreateSequenceFlow(Guid.NewGuid(), name);
			sequenceFlow.SourceFlowElementUId = sourceFlowElementUId;
			sequenceFlow.TargetFlowElementUId = exclusiveGateway.UId;
			flowSchema.Add(sequenceFlow);
			return exclusiveGateway;
		}

		private void AddFlowElement(FlowSchema flowSchema, ProcessSchemaFlowElement schemaFlowElement,
				bool isUsedInEventSubProcess = false) {
			// The "ESP" element itself is not added. Its children are added recursively and marked
			// as used in an event subprocess, so that GetStartFlowElements skips them.
			if (schemaFlowElement.BpmnElementName == "ESP") {
				foreach (ProcessSchemaFlowElement eventSubProcessFlowElement in ((ProcessSchemaEventSubProcess)schemaFlowElement).FlowElements) {
					AddFlowElement(flowSchema, eventSubProcessFlowElement, true);
				}
				return;
			}
			FlowElement flowElement = schemaFlowElement.CreateFlowElement(flowSchema);
			flowElement.IsUsedInEventSubProcess = isUsedInEventSubProcess;
			flowSchema.Add(flowElement);
		}

		#endregion

		#region Methods: Public

		public override FlowSchema Generate()
		{
			var flowSchema = new FlowSchema(Schema.Id, Schema.Name);
			var sequenceFlowGroups = new Dictionary<Guid, SequenceFlowGroup>();
			foreach (ProcessSchemaFlowElement schemaFlowElement in Schema.FlowElements) {
				if (schemaFlowElement.IsSequenceFlow) {
					AddSequenceFlow(sequenceFlowGroups, flowSchema, schemaFlowElement);
				} else {
					AddFlowElement(flowSchema, schemaFlowElement);
				}
			}
			FillSequenceFlows(flowSchema, sequenceFlowGroups);
			flowSchema.ParametersMapInfo = GenerateProcessParameterMappings();
			return flowSchema;
		}

		#endregion

	}

}
