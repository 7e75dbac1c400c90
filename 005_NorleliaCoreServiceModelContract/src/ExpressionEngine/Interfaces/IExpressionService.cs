namespace Norlelia.Core.ServiceModelContract.ExpressionEngine.Interfaces
{
	using System.Collections.Generic;
	using System.ServiceModel;
	using System.ServiceModel.Web;
	using Norlelia.Core.ServiceModelContract.ExpressionEngine.Models;

	/// <summary>
	/// Provides methods to execute expressions via HTTP.
	/// </summary>
	[ServiceContract(Namespace = "http://Norlelia.WebApp.ServiceModel", Name = "ExpressionService")]
	public interface IExpressionService
	{
		/// <summary>
		/// Executes expression.
		/// </summary>
		/// <param name="metadata">Expression metadata.</param>
		/// <returns>Result of execution.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "Execute", RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
		ExpressionExecutionResponse Execute(string metadata);

		/// <summary>
		/// Executes many expressions.
		/// </summary>
		/// <param name="expressionItems">List of item containing expression metadata.</param>
		/// <returns>List of results.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "ExecuteMany", RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json)]
		IEnumerable<ExpressionExecutionResult> ExecuteMany(List<ExpressionExecutionItem> expressionItems);

		/// <summary>
		/// Validates Expression.
		/// </summary>
		/// <param name="metadata">Expression metadata.</param>
		/// <returns>List of validation results.</returns>
		[OperationContract]
		[WebInvoke(Method = "POST", UriTemplate = "Validate", RequestFormat = WebMessageFormat.Json,
			ResponseFormat = WebMessageFormat.Json, BodyStyle = WebMessageBodyStyle.WrappedRequest)]
		IEnumerable<Norlelia.Core.ExpressionEngine.ExpressionValidationError> Validate(string metadata);
	}
}
