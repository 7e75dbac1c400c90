namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// A column right for one admin unit at a given position, with its level.
	/// </summary>
	[DataContract]
	public class EntitySchemaColumnRight
	{
		#region Properties: Public

		/// <summary>
		/// Column right position.
		/// </summary>
		[DataMember(Name = "position")]
		public int Position { get; set; }

		/// <summary>
		/// System administrator unit, to which the column right is applied.
		/// </summary>
		[DataMember(Name = "sysAdminUnit")]
		public SysAdminUnit SysAdminUnit { get; set; }

		/// <summary>
		/// Level of column right.
		/// </summary>
		[DataMember(Name = "rightLevel")]
		public EntitySchemaColumnRightLevel RightLevel { get; set; }

		#endregion
	}
}
