namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;
	using Norlelia.Core.Packages;
	using Norlelia.Common;

	#region Class: PackageElementsMoveData

	/// <summary>
	/// Data transfer object for move method input parameter in IPackageService service.
	/// </summary>
	[DataContract]
	public class PackageElementsMoveData
	{
		/// <summary>
		/// UIDs of the items.
		/// </summary>
		[DataMember(Name = "workspaceItemUIds")]
		public Guid[] WorkspaceItemUIds { get; set; }

		/// <summary>
		/// Source package uid.
		/// </summary>
		[DataMember(Name = "sourcePackageUId")]
		public Guid SourcePackageUId { get; set; }

		/// <summary>
		/// Target package uid.
		/// </summary>
		[DataMember(Name = "targetPackageUId")]
		public Guid TargetPackageUId { get; set; }

		/// <summary>
		/// Indicates if should validate source and target packages.
		/// </summary>
		[DataMember(Name = "validatePackages")]
		public bool ValidatePackages { get; set; }
	}

	#endregion

	#region Class: AllPackageElementsMoveData

	/// <summary>
	/// Data transfer object for moveAllElements method input parameter in IPackageService service.
	/// </summary>
	[DataContract]
	public class AllPackageElementsMoveData
	{
		/// <summary>
		/// Source package uid.
		/// </summary>
		[DataMember(Name = "sourcePackageUId")]
		public Guid SourcePackageUId { get; set; }

		/// <summary>
		/// Target package uid.
		/// </summary>
		[DataMember(Name = "targetPackageUId")]
		public Guid TargetPackageUId { get; set; }

		/// <summary>
		/// Indicates if should specify source package dependencies to target one in all elements move.
		/// </summary>
		[DataMember(Name = "specifyDependencies")]
		public bool SpecifyDependencies { get; set; }

		/// <summary>
		/// Indicates if should validate source and target packages.
		/// </summary>
		[DataMember(Name = "validatePackages")]
		public bool ValidatePackages { get; set; }
	}

	#endregion

	#region Class: PackageStorageValidationMessage

	/// <summary>
	/// Data transfer object that contains a package storage validation message.
	/// </summary>
	[DataContract]
	public class PackageStorageValidationMessage
	{
		/// <summary>
		/// Name of the validated item.
		/// </summary>
		[DataMember(Name = "itemName")]
		public string ItemName { get; set; }

		/// <summary>
		/// Type of the validated item.
		/// </summary>
		[DataMember(Name = "itemType")]
		public PackageStorageObjectType ItemType { get; set; }

		/// <summary>
		/// Caption of the validated item type.
		/// </summary>
		[DataMember(Name = "itemTypeCaption")]
		public string ItemTypeCaption { get; set; }

		/// <summary>
		/// Message text.
		/// </summary>
		[DataMember(Name = "message")]
		public string Message { get; set; }

		/// <summary>
		/// Message type.
		/// </summary>
		[DataMember(Name = "messageType")]
		public MessageType MessageType { get; set; }
		
		/// <summary>
		/// Package name.
		/// </summary>
		[DataMember(Name = "packageName")]
		public string PackageName { get; set; }

		/// <summary>
		/// Package UId.
		/// </summary>
		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }
	}

	#endregion

	#region Class: PackageElementsMoveResponse

	/// <summary>
	/// Data transfer object that contains result of package items move request.
	/// </summary>
	[DataContract]
	public class PackageElementsMoveResponse : BaseResponse
	{
		/// <summary>
		/// Pacakges storage error.
		/// </summary>
		[DataMember(Name = "validationError")]
		public string ValidationError { get; set; }

		/// <summary>
		/// Packages storage validation messages.
		/// </summary>
		[DataMember(Name = "validationMessages")]
		public PackageStorageValidationMessage[] ValidationMessages { get; set; }
	}

	#endregion
}
