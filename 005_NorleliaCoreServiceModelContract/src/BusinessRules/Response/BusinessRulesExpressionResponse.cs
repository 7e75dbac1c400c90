/*
 * Base expression response carrying only a type string; its subclasses add a path or a value.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Response
{
	using System.Runtime.Serialization;

	[DataContract]
	public class BusinessRulesExpressionResponse
	{

		[DataMember(Name = "type")]
		public string Type { get; set; }
	}
}
