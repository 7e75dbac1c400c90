/*
 * Request contract that names a new performer by contact id or admin role id, and converts itself
 * into the process-layer command.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using Norlelia.Core.Process;
	using System.Runtime.Serialization;

	[Serializable]
	[DataContract]
	public class ChangeProcessElementPerformerRequest
	{
		#region Properties: Public

		[DataMember(Name = "contactId")]
		public Guid? ContactId { get; set; }

		[DataMember(Name = "adminRoleId")]
		public Guid? AdminRoleId { get; set; }

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Both nullable ids are copied unchanged, so a null field stays null in the resulting
		/// command.
		/// </summary>
		internal ChangeProcessElementPerformerCommand CreateCommand() {
			return new ChangeProcessElementPerformerCommand {
				ContactId = ContactId,
				AdminRoleId = AdminRoleId
			};
		}

		#endregion
	}
}
