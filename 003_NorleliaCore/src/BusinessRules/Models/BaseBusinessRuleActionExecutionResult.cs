namespace Norlelia.Core.BusinessRules.Models
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Base of the result of one executed business rule action.
	/// </summary>
	[DataContract]
	public class BaseBusinessRuleActionExecutionResult
	{

		#region Properties: Public

		[DataMember(Name = "typeName")]
		public string TypeName { get; set; }

		#endregion

	}
}
