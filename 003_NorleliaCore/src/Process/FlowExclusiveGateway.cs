/*
 * A conditional gateway that passes ConditionEvalStrategy.Exclusive to its base. It is built
 * either new in a schema under the name "EG" or as a copy of an element; Clone uses the copy.
 */
namespace Norlelia.Core.Process
{
	#region Class: FlowExclusiveGateway

	public class FlowExclusiveGateway : FlowConditionalGateway {

		#region Constructors: Public

		public FlowExclusiveGateway(FlowSchema flowSchema)
			: base(flowSchema, "EG", ConditionEvalStrategy.Exclusive) { }

		public FlowExclusiveGateway(FlowElement flowElement)
			: base(flowElement, ConditionEvalStrategy.Exclusive) { }

		#endregion

		#region Methods: Public

		public override FlowElement Clone() {
			return new FlowExclusiveGateway(this);
		}

		#endregion
	}

	#endregion
}
