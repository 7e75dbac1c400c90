#region Using directives

using System.Runtime.Serialization;

#endregion

namespace Norlelia.Core.ServiceModelContract.Sidebars
{
	#region Class: SidebarDto

	/// <summary>
	/// DTO for sidebar item.
	/// </summary>
	[DataContract]
	public class SidebarDto
	{
		/// <summary>
		/// Item unique identifier code.
		/// </summary>
		[DataMember(Name = "code")]
		public string Code { get; set; }

		/// <summary>
		/// Item title.
		/// </summary>
		[DataMember(Name = "title")]
		public string Title { get; set; }

		/// <summary>
		/// Item icon.
		/// </summary>
		[DataMember(Name = "icon")]
		public string Icon { get; set; }

		/// <summary>
		/// View module name.
		/// </summary>
		[DataMember(Name = "schemaName")]
		public string SchemaName { get; set; }

		/// <summary>
		/// Group code.
		/// </summary>
		[DataMember(Name = "groupCode")]
		public string GroupCode { get; set; }

		/// <summary>
		/// Index in group.
		/// </summary>
		[DataMember(Name = "index")]
		public int Index { get; set; }

		/// <summary>
		/// Auto hide notification mark on open.
		/// </summary>
		[DataMember(Name = "autoHideNotificationMark")]
		public bool AutoHideNotificationMark { get; set; }

		/// <summary>
		/// Allows size adjustment.
		/// </summary>
		[DataMember(Name = "allowSizeAdjustment")]
		public bool AllowSizeAdjustment { get; set; }

		/// <summary>
		/// Only member of this DTO with no summary; it is still serialized as "containerName", so
		/// keep the name stable for clients. Like the other strings, it is sent as null when unset,
		/// because EmitDefaultValue is not turned off.
		/// </summary>
		[DataMember(Name = "containerName")]
		public string ContainerName { get; set; }
	}

	#endregion
}
