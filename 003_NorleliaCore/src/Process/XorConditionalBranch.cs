namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	/// <summary>
	/// Object of the condition gateway branch: defines the conditions in which the process can move from 
	/// the gateway to another sequence flow object.
	/// </summary>
	public class XorConditionalBranch
	{

		#region Constructors: Public

		/// <summary>
		/// Conditions are one branch; ElseExecuteFlowElement is used when none of them matches.
		/// </summary>
		public XorConditionalBranch() {}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Array of output conditions from the previous object.
		/// </summary>
		public List<XorCondition> Conditions { get; set; }

		/// <summary>
		/// The unique identifier of the flow element, which has to be executed in the case when none of the branch 
		/// conditions is met.
		/// </summary>
		public Guid ElseExecuteFlowElement { get; set; }
		#endregion
	}
}
