/*
 * Acts as the default transition: IsDefault is true, and it keeps the base class's source, which
 * is the element containing the target. When the flow schema is built, it becomes a plain sequence
 * flow with no gateway.
 */
namespace Norlelia.Core.DcmProcess
{
	using Norlelia.Core.Process;

	#region Class: DefaultDcmSchemaElementTransition

	[MetaTypeAttribute("{B55ABA93-5590-4806-92F2-C2A7B9D5C379}")]
	public class DefaultDcmSchemaElementTransition : DcmSchemaElementTransition
	{
		#region Constructors: Protected

		protected DefaultDcmSchemaElementTransition(DefaultDcmSchemaElementTransition source)
			: base(source) {
		}

		#endregion

		#region Constructors: Public

		public DefaultDcmSchemaElementTransition() {
		}

		#endregion

		#region Properties: Public

		/// <inheritdoc />
		public override bool IsDefault {
			get { return true; }
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public override FlowElement CreateFlowElement(FlowSchema flowSchema) {
			// An invalid transition throws a ValidateException here before any flow is added.
			CheckIsValid();
			return flowSchema.AddSequenceFlow(SourceElement, TargetElement);
		}

		/// <inheritdoc />
		public override object Clone() {
			// The copy constructor only calls the base one, which copies ElementUId.
			return new DefaultDcmSchemaElementTransition(this);
		}

		#endregion
		
	}

	#endregion
}
