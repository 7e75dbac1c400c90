namespace Norlelia.Core.ServiceModelContract.ExpressionEngine.Models
{
	using System;
	using System.Runtime.Serialization;

	[DataContract]
	public class ExpressionExecutionItem
	{
		// Metadata of the expression which will be executed.
		[DataMember(Name = "metadata")]
		public string Metadata;

		/// <summary>
		/// Id of the execution.
		/// Is required to get the execution status.
		/// </summary>
		[DataMember(Name = "executionId")]
		public Guid ExecutionId;
	}

	/// <summary>
	/// Result is typed object, so its shape on the wire depends on what the expression returned.
	/// </summary>
	[DataContract]
	public class ExpressionExecutionResponse : BaseResponse
	{
		[DataMember(Name = "result")]
		public object Result {
			get; set;
		}
	}

	/// <summary>
	/// Pairs a response with the execution id it belongs to; the response is sent under the name
	/// "result".
	/// </summary>
	[DataContract]
	public class ExpressionExecutionResult
	{
		[DataMember(Name = "result")]
		public ExpressionExecutionResponse Response;

		[DataMember(Name = "executionId")]
		public Guid ExecutionId;
	}
}
