namespace Norlelia.Core.Process
{
	using System;

	/// <summary>
	/// Command that hands a process element to a new performer: a contact, a role, or both.
	/// </summary>
	[Serializable]
	public class ChangeProcessElementPerformerCommand
	{

		#region Properties: Public

		public Guid? ContactId { get; set; }

		public Guid? AdminRoleId { get; set; }

		#endregion

	}
}
