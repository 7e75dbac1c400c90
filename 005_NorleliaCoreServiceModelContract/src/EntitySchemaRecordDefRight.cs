namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Core.Configuration;

	/// <summary>
	/// One record default right: who granted it, the grantee, and separate levels for read, edit
	/// and delete.
	/// </summary>
	[DataContract]
	public class EntitySchemaRecordDefRight
	{
		#region Properties: Public

		/// <summary>
		/// Author (grantor) of the right.
		/// </summary>
		[DataMember(Name = "authorSysAdminUnit")]
		public SysAdminUnit AuthorSysAdminUnit { get; set; }

		/// <summary>
		/// Object of the right, to whom the right is valid.
		/// </summary>
		[DataMember(Name = "granteeSysAdminUnit")]
		public SysAdminUnit GranteeSysAdminUnit { get; set; }

		/// <summary>
		/// Right level of read operation.
		/// </summary>
		[DataMember(Name = "readRightLevel")]
		public EntitySchemaRecordRightLevel ReadRightLevel { get; set; }

		/// <summary>
		/// Right level of edit operation.
		/// </summary>
		[DataMember(Name = "editRightLevel")]
		public EntitySchemaRecordRightLevel EditRightLevel { get; set; }

		/// <summary>
		/// Right level of delete operation.
		/// </summary>
		[DataMember(Name = "deleteRightLevel")]
		public EntitySchemaRecordRightLevel DeleteRightLevel { get; set; }

		/// <summary>
		/// When doNotApplyForManager equals 'true' level of rights will be 'Not defined', otherwise - 'Manager'.
		/// </summary>
		[DataMember(Name = "doNotApplyForManager")]
		public bool DoNotApplyForManager { get; set; }

		#endregion
	}
}
