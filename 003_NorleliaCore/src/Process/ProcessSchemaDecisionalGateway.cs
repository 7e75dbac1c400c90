namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;

	#endregion

	#region Class: ProcessSchemaDecisionalGateway

	/// <summary>
	/// Gateway that chooses branches by their conditions.
	/// </summary>
	public class ProcessSchemaDecisionalGateway : ProcessSchemaGateway
	{

		#region Constructors: Public

		public ProcessSchemaDecisionalGateway() { }

		public ProcessSchemaDecisionalGateway(ProcessSchema processSchema) : base(processSchema) { }

		public ProcessSchemaDecisionalGateway(ProcessSchemaDecisionalGateway source) : base(source) {
			Question = source.Question == null ? null : new LocalizableString(source.Question);
			IsDecisionRequired = source.IsDecisionRequired;
			BranchingMode = source.BranchingMode;
			DecisionMode = source.DecisionMode;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Question put to the user who chooses the branch.
		/// </summary>
		public LocalizableString Question { get; set; } = new LocalizableString();

		/// <summary>
		/// Whether the user must choose a branch.
		/// </summary>
		public bool IsDecisionRequired { get; set; }

		/// <summary>
		/// How the branches are chosen.
		/// </summary>
		public GatewayBranchingMode BranchingMode { get; set; }

		/// <summary>
		/// Whether one or several branches may be chosen.
		/// </summary>
		public GetewayDecisionSelectionMode DecisionMode { get; set; }

		#endregion

		#region Methods: Public

		public override object Clone() {
			return new ProcessSchemaDecisionalGateway(this);
		}

		#endregion

	}

	#endregion

}
