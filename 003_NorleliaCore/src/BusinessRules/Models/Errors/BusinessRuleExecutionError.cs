namespace Norlelia.Core.BusinessRules.Models.Errors
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Error raised while executing a business rule of a scope.
	/// </summary>
	[DataContract]
	public class BusinessRuleExecutionError
	{

		#region Properties: Public

		[DataMember(Name = "message")]
		public string Message { get; set; }

		#endregion

	}
}
