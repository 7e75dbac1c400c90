/*
 * Comparison operators a filter can apply, serialized by member name through the data contract;
 * values count up from 0 (IsNull), so inserting or reordering members changes their numbers.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	public enum FilterCondition
	{
		[EnumMember]
		IsNull,
		[EnumMember]
		IsNotNull,
		[EnumMember]
		Equal,
		[EnumMember]
		NotEqual,
		[EnumMember]
		Less,
		[EnumMember]
		LessOrEqual,
		[EnumMember]
		Greater,
		[EnumMember]
		GreaterOrEqual,
		[EnumMember]
		StartWith,
		[EnumMember]
		NotStartWith,
		[EnumMember]
		Contain,
		[EnumMember]
		NotContain,
		[EnumMember]
		EndWith,
		[EnumMember]
		NotEndWith,
		[EnumMember]
		Between,
		[EnumMember]
		In
	}
}
