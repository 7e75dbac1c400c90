/*
 * Maps engine execution results onto the response contract, copying scope name, type, id, actions
 * and errors one to one.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Response
{
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Core.BusinessRules.Models;

	public static class BusinessRulesResponseUtilities
	{
		/// <summary>
		/// Success is set to true on every result returned. An empty list gives an empty response
		/// list, while a null source makes Select throw.
		/// </summary>
		public static BusinessRulesExecutionResponse GetBusinessRulesExecutionResponse(
			this List<BusinessRulesExecutionResult> source) {
			return new BusinessRulesExecutionResponse {
				Response = source.Select(result =>
					new BusinessRulesExecutionResultResponse {
						ScopeName = result.ScopeName,
						ScopeType = result.ScopeType,
						ScopeId = result.ScopeId,
						Actions = result.Actions,
						Errors = result.Errors
					}).ToList(),
				Success = true
			};
		}
	}
}
