namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core.Configuration;
	using System.Runtime.Serialization;

	/// <summary>
	/// An admin unit; an empty parent role id and a null type value are left out of the output.
	/// </summary>
	[DataContract]
	public class SysAdminUnit
	{
		#region Properties: Public

		/// <summary>
		/// The unique identifier of the system manager unit.
		/// </summary>
		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		/// <summary>
		/// System administrator unit name.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Parent role identifier. System administrator unit, for which the current role is created as a derived one.
		/// </summary>
		[DataMember(Name = "parentRoleId", EmitDefaultValue = false)]
		public Guid ParentRoleId { get; set; }

		/// <summary>
		/// Nullable so an unset type is omitted instead of sent as zero.
		/// </summary>
		[DataMember(Name = "sysAdminUnitTypeValue", EmitDefaultValue = false)]
		public int? SysAdminUnitTypeValue { get; set; }

		#endregion		
	}
}
