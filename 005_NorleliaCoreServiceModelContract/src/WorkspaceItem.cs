namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Runtime.Serialization;

	#region Class: WorkspaceItem

	/// <summary>
	/// Represents an item in workspace.
	/// </summary>
	[DataContract]
	public class WorkspaceItem
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets an item ID.
		/// </summary>
		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		/// <summary>
		/// Gets or sets UID of the item.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		/// <summary>
		/// Gets or sets a name of the item.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets display name of the item.
		/// </summary>
		[DataMember(Name = "title", EmitDefaultValue = false)]
		public string Title { get; set; }
		
		/// <summary>
		/// Gets or sets UID of the new package for the item.
		/// </summary>
		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }
		
		/// <summary>
		/// Gets or sets the name of package.
		/// </summary>
		[DataMember(Name = "packageName")]
		public string PackageName { get; set; }

		/// <summary>
		/// Gets or sets the repository of the package.
		/// </summary>
		[DataMember(Name = "packageRepository")]
		public string PackageRepository { get; set; }
		
		/// <summary>
		/// Gets or sets an item type.
		/// </summary>
		[DataMember(Name = "type")]
		public WorkspaceItemType Type { get; set; }

		/// <summary>
		/// Gets or sets date when item was created.
		/// </summary>
		[DataMember(Name = "createdOn", EmitDefaultValue = false)]
		public string CreatedOn { get; set; }
		
		/// <summary>
		/// Gets or sets date when item was modified.
		/// </summary>
		[DataMember(Name = "modifiedOn", EmitDefaultValue = false)]
		public string ModifiedOn { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether item was changed compare to one in database.
		/// </summary>
		[DataMember(Name = "isChanged")]
		public bool IsChanged { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether item is locked.
		/// </summary>
		[DataMember(Name = "isLocked")]
		public bool IsLocked { get; set; }
		
		/// <summary>
		/// Gets or sets a value indicating whether item is read only.
		/// </summary>
		[DataMember(Name = "isReadOnly")]
		public bool IsReadOnly { get; set; }

		/// <summary>
		/// Gets or sets an item status.
		/// </summary>
		[DataMember(Name = "status", EmitDefaultValue = false)]
		public WorkspaceItemStatus Status { get; set; }

		/// <summary>
		/// Gets or sets name of the object data model.
		/// </summary>
		[DataMember(Name = "dataObjectName", EmitDefaultValue = false)]
		public string DataObjectName { get; set; }

		/// <summary>
		/// Gets or sets a name of the contact, who's created this entity.
		/// </summary>
		[DataMember(Name = "createdBy", EmitDefaultValue = false)]
		public string CreatedBy { get; set; }

		/// <summary>
		/// Gets or sets a name of the contact, who's last modified this entity.
		/// </summary>
		[DataMember(Name = "modifiedBy", EmitDefaultValue = false)]
		public string ModifiedBy { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether object is part of db schema.
		/// </summary>
		[DataMember(Name = "isUserLevelSchema", EmitDefaultValue = false)]
		public bool IsUserLevelSchema { get; set; }

		#endregion
	}

	#endregion
}
