/*
 * Collects what running business rules in one scope produced: the scope name, type and identifier,
 * plus the action results and errors.
 */
namespace Norlelia.Core.BusinessRules.Models
{
	using System.Collections.Generic;
	using Norlelia.Core.BusinessRules.Models.Errors;

	/// <summary>
	/// Results of the business rules executed in one scope.
	/// </summary>
	public class BusinessRulesExecutionResult
	{

		#region Properties: Public

		public string ScopeName { get; set; }

		public string ScopeType { get; set; }

		public string ScopeId { get; set; }

		/// <summary>
		/// Both lists start empty, so results and errors can be added without a null check.
		/// </summary>
		public List<BaseBusinessRuleActionExecutionResult> Actions { get; set; } =
			new List<BaseBusinessRuleActionExecutionResult>();

		public List<BusinessRuleExecutionError> Errors { get; set; } = new List<BusinessRuleExecutionError>();

		#endregion

	}
}
