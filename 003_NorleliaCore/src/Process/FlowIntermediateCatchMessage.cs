/*
 * An intermediate catch-message event named "ICM". It proceeds only when reached from an element
 * named "ITM" whose Message matches its own; otherwise Accept returns without calling the base.
 * Clone uses the private copy constructor.
 */
namespace Norlelia.Core.Process
{
	#region Class: FlowIntermediateCatchMessage

	public class FlowIntermediateCatchMessage : FlowIntermediateMessageEvent {

		#region Constructors: Private

		private FlowIntermediateCatchMessage(FlowIntermediateCatchMessage flowIntermediateCatchMessage)
			: base(flowIntermediateCatchMessage) {

		}
		#endregion

		#region Constructors: Public

		public FlowIntermediateCatchMessage(FlowSchema flowSchema)
			: base(flowSchema, "ICM") {

		}

		#endregion

		#region Methods: Public

		public override void Accept(FlowVisitor visitor, FlowElement previousFlowElement) {
			if (previousFlowElement.BpmnElementName != "ITM") {
				return;
			}
			// This cast is only reached after the "ITM" name check above.
			var previousFlowThrowElement = ((FlowIntermediateThrowMessage)previousFlowElement);
			// Если интермедиат не бросал соответствующее событие, то процесс будет стоять на месте. 
			if (previousFlowThrowElement.Message != this.Message) {
				return;
			}
			// The base Accept receives this element, not the throw element, as the previous
			// element.
			base.Accept(visitor, this);
		}

		public override FlowElement Clone() {
			return new FlowIntermediateCatchMessage(this);
		}

		#endregion
	}

	#endregion
}
