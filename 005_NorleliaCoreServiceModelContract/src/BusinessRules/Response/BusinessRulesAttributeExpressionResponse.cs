/*
 * Expression response subtype that adds a path string to the inherited type field.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Response
{
	using System.Runtime.Serialization;

	[DataContract]
	public class BusinessRulesAttributeExpressionResponse : BusinessRulesExpressionResponse
	{

		[DataMember(Name = "path")]
		public string Path { get; set; }
	}
}
