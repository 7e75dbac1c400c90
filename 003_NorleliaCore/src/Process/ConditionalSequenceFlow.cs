namespace Norlelia.Core.Process
{
	#region Using

	using System;

	#endregion

	#region Class: ConditionalSequenceFlow

	/// <summary>
	/// Run-time link of the flow schema that is followed only when its expression holds.
	/// </summary>
	public class ConditionalSequenceFlow : SequenceFlow
	{

		#region Constructors: Public

		public ConditionalSequenceFlow(FlowSchema flowSchema) : base(flowSchema, "CSF") { }

		#endregion

	}

	#endregion

}
