namespace Norlelia.Core.BusinessRules.Models
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Base of the expressions an executed action sends back to the client.
	/// </summary>
	[DataContract]
	public class BusinessRuleExecuteExpression
	{

		#region Properties: Public

		[DataMember(Name = "type")]
		public string Type { get; set; }

		#endregion

	}
}
