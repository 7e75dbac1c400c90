/*
 * One context attribute as sent by the client; Value is untyped, and a non-empty DisplayValue
 * makes the converter build a lookup value.
 */
namespace Norlelia.Core.ServiceModelContract.BusinessRules.Request
{
	using System.Runtime.Serialization;

	[DataContract]
	public class ContextAttributeDto
	{

		[DataMember(Name = "attributeName")]
		public string AttributeName { get; set; }

		[DataMember(Name = "value")]
		public object Value { get; set; }

		[DataMember(Name = "displayValue")]
		public string DisplayValue { get; set; }

		[DataMember(Name = "dataValueTypeName")]
		public string DataValueTypeName { get; set; }

		[DataMember(Name = "hasValue")]
		public bool HasValue { get; set; }
	}
}
