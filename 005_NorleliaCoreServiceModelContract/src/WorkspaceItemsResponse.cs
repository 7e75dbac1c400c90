namespace Norlelia.Core.ServiceModelContract
{
	using System.Runtime.Serialization;

	#region Class: WorkspaceItemsResponse

	/// <summary>
	/// Response contract for service that returns items.
	/// </summary>
	[DataContract]
	public class WorkspaceItemsResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Returned items.
		/// </summary>
		[DataMember(Name = "items")]
		public WorkspaceItem[] Items { get; set; }

		#endregion
	}

	#endregion
}
