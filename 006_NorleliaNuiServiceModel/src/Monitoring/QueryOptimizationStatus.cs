/*
 * A serializable three-state optimization status with explicit values 0 to 2; NotIntended, zero,
 * is the default value.
 */
namespace Norlelia.Nui.ServiceModel.Monitoring
{
	using System.Runtime.Serialization;

	#region Enum: QueryOptimizationStatus

	[DataContract]
	public enum QueryOptimizationStatus
	{
		[EnumMember]
		NotIntended = 0,
		[EnumMember]
		Intended = 1,
		[EnumMember]
		Applied = 2
	}

	#endregion

}
