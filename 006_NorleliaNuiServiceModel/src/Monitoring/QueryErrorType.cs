/*
 * A serializable query error kind: None is explicitly zero, and Error, Timeout and Cancelled take
 * the implicit values 1, 2 and 3.
 */
namespace Norlelia.Nui.ServiceModel.Monitoring
{
	using System.Runtime.Serialization;

	#region Enum: QueryErrorType

	[DataContract]
	public enum QueryErrorType
	{
		[EnumMember]
		None = 0,
		[EnumMember]
		Error,
		[EnumMember]
		Timeout,
		[EnumMember]
		Cancelled
	}

	#endregion

}
