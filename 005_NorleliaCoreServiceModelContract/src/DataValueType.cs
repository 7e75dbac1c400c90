/*
 * Value kinds exchanged through the service contract, declared as flags; Lookup's value 3 contains
 * Guid's bit 1, so a flag test for Guid is also true for Lookup.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	[Flags]
	public enum DataValueType
	{
		[EnumMember]
		GuidDataValueType =  1,

		[EnumMember]
		LookupDataValueType = 3,
		
		[EnumMember]
		NumericDataValueType = 4,
		
		[EnumMember]
		TextDataValueType = 8
	}
}
