/*
 * A serializable enum naming a predefined column role; every member carries EnumMember, and None,
 * zero, is the default.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;

	[DataContract]
	public enum PredefinedColumn
	{
		[EnumMember]
		None = 0,
		[EnumMember]
		PrimaryColumn = 1,
		[EnumMember]
		DisplayColumn = 2,
		[EnumMember]
		ImageColumn = 3
	}

}
