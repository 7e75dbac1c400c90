/*
 * A conditional gateway that passes ConditionEvalStrategy.Inclusive to its base. It is built
 * either new in a schema under the name "IG" or as a copy of an element; Clone uses the copy.
 */
namespace Norlelia.Core.Process
{
	#region Class: FlowInclusiveGateway

	public class FlowInclusiveGateway : FlowConditionalGateway {

		#region Constructors: Public

		public FlowInclusiveGateway(FlowSchema flowSchema)
			: base(flowSchema, "IG", ConditionEvalStrategy.Inclusive) { }

		public FlowInclusiveGateway(FlowElement flowElement)
			: base(flowElement, ConditionEvalStrategy.Inclusive) { }

		#endregion

		#region Methods: Public

		public override FlowElement Clone() {
			return new FlowInclusiveGateway(this);
		}

		#endregion
	}

	#endregion
}
