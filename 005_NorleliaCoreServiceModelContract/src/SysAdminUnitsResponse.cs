/*
 * Response contract that returns an array of SysAdminUnit items under "sysAdminUnits"; the array
 * is not initialized and can be null.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using Norlelia.Core;
	using System.Runtime.Serialization;

	[DataContract]
	public class SysAdminUnitsResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// System administrator units.
		/// </summary>
		[DataMember(Name = "sysAdminUnits")]
		public SysAdminUnit[] SysAdminUnits { get; set; }

		#endregion
	}
}
