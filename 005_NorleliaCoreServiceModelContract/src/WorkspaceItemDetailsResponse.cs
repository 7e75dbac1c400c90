#region Imports

using System.Runtime.Serialization;

#endregion

namespace Norlelia.Core.ServiceModelContract
{
	#region Class: WorkspaceItemDetailsResponse

	/// <summary>
	/// Response contract for service that returns item details.
	/// </summary>
	[DataContract]
	public class WorkspaceItemDetailsResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Returned details.
		/// </summary>
		[DataMember(Name = "item")]
		public WorkspaceItemDetails Item { get; set; }

		#endregion
	}

	#endregion

	#region Class: WorkspaceLocalizableItemDetailsResponse

	/// <summary>
	/// Response contract for service that returns localizable item details.
	/// </summary>
	[DataContract]
	public class WorkspaceLocalizableItemDetailsResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Returned details.
		/// </summary>
		[DataMember(Name = "item")]
		public WorkspaceLocalizableItemDetails Item { get; set; }

		#endregion
	}

	#endregion
}
