namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Operation rights of one admin unit on an object: append, delete, edit and read flags, with a
	/// position.
	/// </summary>
	[DataContract]
	public class EntitySchemaOperationsRights
	{
		#region Properties: Public

		/// <summary>
		/// The unique identifier of the object right.
		/// </summary>
		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		/// <summary>
		/// System administrator unit, to which the right on the object operation is applied.
		/// </summary>
		[DataMember(Name = "sysAdminUnit")]
		public SysAdminUnit SysAdminUnit { get; set; }

		/// <summary>
		/// Right position.
		/// </summary>
		[DataMember(Name = "position")]
		public int Position { get; set; }

		/// <summary>
		/// True - can add records; otherwise - False.
		/// </summary>
		[DataMember(Name = "canAppend")]
		public bool CanAppend { get; set; }

		/// <summary>
		/// True - can delete records; otherwise - false.
		/// </summary>
		[DataMember(Name = "canDelete")]
		public bool CanDelete { get; set; }

		/// <summary>
		/// True - can modify records; otherwise - false.
		/// </summary>
		[DataMember(Name = "canEdit")]
		public bool CanEdit { get; set; }

		/// <summary>
		/// True - can read records; otherwise - false.
		/// </summary>
		[DataMember(Name = "canRead")]
		public bool CanRead { get; set; }

		#endregion
	}
}
