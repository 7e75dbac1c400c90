namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	/// <summary>
	/// Pairs a managed entity operation with the admin unit that may perform it.
	/// </summary>
	[DataContract]
	public class EntityOperationGrantee
	{
		#region Properties: Public

		/// <summary>
		/// Managed entity operation.
		/// </summary>
		[DataMember(Name = "operation")]
		public EntityOperation Operation { get; set; }

		/// <summary>
		/// System administrator unit, to which the right to perform the entity operation.
		/// </summary>
		[DataMember(Name = "sysAdminUnit")]
		public SysAdminUnit SysAdminUnit { get; set; }

		#endregion
	}
}
