namespace Norlelia.Core.Process
{

	#region Class: FlowStartMessage

	/// <summary>
	/// Start event of a flow schema that starts the process when a message comes.
	/// </summary>
	public class FlowStartMessage : FlowIntermediateMessageEvent
	{

		#region Constructors: Private

		private FlowStartMessage(FlowStartMessage flowStartMessage) : base(flowStartMessage) { }

		#endregion

		#region Constructors: Public

		public FlowStartMessage(FlowSchema flowSchema) : base(flowSchema, "SM") { }

		#endregion

		#region Methods: Public

		public override FlowElement Clone() {
			return new FlowStartMessage(this);
		}

		#endregion

	}

	#endregion

}
