/*
 * Validates a dynamic case schema before it is interpreted. It takes the rule list that the base
 * validator builds for that schema and appends one more rule that checks parameter values.
 */
namespace Norlelia.Core.DcmProcess
{
	using System.Collections.Generic;
	using Norlelia.Core.Process;

	#region Class: DcmInterpretationValidator

	/// <summary>
	/// Process schema interpretation validator of "DcmProcess".
	/// </summary>
	internal sealed class DcmInterpretationValidator : BaseInterpretationValidator<DcmSchema>
	{
		#region Constructors: Public

		public DcmInterpretationValidator(UserConnection userConnection) : base(userConnection) {
		}

		#endregion

		#region Methods: Protected

		protected override List<IProcessSchemaValidationRule> GetDefaultValidationRules(DcmSchema processSchema) {
			var rules = base.GetDefaultValidationRules(processSchema);
			// This rule is added to the list that the base class returned, so every base rule
			// stays in place and this one comes on top.
			rules.Add(new ParameterValuesValidationRule(processSchema, UserConnection));
			return rules;
		}

		#endregion
	}

	#endregion
}
