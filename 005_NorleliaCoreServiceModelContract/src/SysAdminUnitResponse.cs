/*
 * Response contract that returns one SysAdminUnit under "sysAdminUnit", in addition to the
 * BaseResponse members.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using Norlelia.Core;
	using System.Runtime.Serialization;

	[DataContract]
	public class SysAdminUnitResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// System administrator unit.
		/// </summary>
		[DataMember(Name = "sysAdminUnit")]
		public SysAdminUnit SysAdminUnit { get; set; }

		#endregion
	}
}
