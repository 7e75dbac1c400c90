namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	#region Class: WorkspaceItemImportData

	/// <summary>
	/// Contract for service parameters related to item import.
	/// </summary>
	[DataContract]
	public class WorkspaceItemImportData
	{

		#region Properties: Public

		/// <summary>
		/// UID of the target package.
		/// </summary>
		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }

		/// <summary>
		/// Name of the import file.
		/// </summary>
		[DataMember(Name = "fileName")]
		public string FileName { get; set; }

		/// <summary>
		/// Data of the item.
		/// </summary>
		[DataMember(Name = "itemData")]
		public string ItemData { get; set; }
		
		#endregion

	}

	#endregion

	#region Class: WorkspaceItemImportResponse

	/// <summary>
	/// Contract that contains result of the item import service call.
	/// </summary>
	[DataContract]
	public class WorkspaceItemImportResponse : BaseResponse
	{

		#region Properties: Public

		/// <summary>
		/// Service result message.
		/// </summary>
		[DataMember(Name="message")]
		public string Message { get; set; }

		#endregion

	}

	#endregion
}
