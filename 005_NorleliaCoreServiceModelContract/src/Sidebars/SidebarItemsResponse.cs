#region Using directives

using System.Runtime.Serialization;

#endregion

namespace Norlelia.Core.ServiceModelContract.Sidebars
{
	#region Class: SidebarItemsResponse

	/// <summary>
	/// Represents response with sidebar items.
	/// </summary>
	[DataContract]
	public class SidebarItemsResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Sidebar items.
		/// </summary>
		[DataMember(Name = "items")]
		public SidebarDto[] Items { get; set; }

		#endregion
	}

	#endregion
}
