/*
 * Intermediate throw-message element that passes traversal on to message elements when it is
 * visited. The targets are every element of the owning schema whose BpmnElementName is "SM" or
 * "ICM", which FlowSchema.CreateFlowElement builds as FlowStartMessage and
 * FlowIntermediateCatchMessage.
 */
namespace Norlelia.Core.Process
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;

	public class FlowIntermediateThrowMessage : FlowIntermediateMessageEvent
	{
		private FlowIntermediateThrowMessage(FlowIntermediateThrowMessage flowElement) :
			base(flowElement)
		{
			Initialize();
		}

		public FlowIntermediateThrowMessage(FlowSchema flowSchema) :
			base(flowSchema, "ITM")
		{
			Initialize();
		}

		private void Initialize()
		{
			// Both constructors subscribe here, so a clone also routes to the message elements.
			Visited += OnVisited;
		}

		private IEnumerable<FlowElement> OnVisited(FlowElement flowElement)
		{
			var eventsFlowElements = FlowSchema.FlowElements.Where(
				element => element.BpmnElementName == "SM" ||
				element.BpmnElementName == "ICM");
			// ToList takes a snapshot of the matching elements at the time of the visit.
			return eventsFlowElements.ToList();
		}

		public override void Accept(FlowVisitor visitor, FlowElement previousFlowElement)
		{
			base.Accept(visitor, this);
		}

		public override FlowElement Clone()
		{
			return new FlowIntermediateThrowMessage(this);
		}

	}

}
