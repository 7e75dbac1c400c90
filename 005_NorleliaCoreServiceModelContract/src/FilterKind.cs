/*
 * Filter kinds declared as flags; Collection is 0, the value with no flag set, so
 * HasFlag(Collection) is always true.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	[DataContract(Namespace = "http://Norlelia.WebApp.ServiceModel")]
	[Flags]
	public enum FilterKind
	{
		[EnumMember]
		Collection = 0,
		[EnumMember]
		ColumnValue = 1,
		[EnumMember]
		PrimaryColumn = 2
	}
}
