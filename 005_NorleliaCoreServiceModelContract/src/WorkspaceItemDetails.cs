using System;
using System.Runtime.Serialization;

namespace Norlelia.Core.ServiceModelContract {

	#region Class: WorkspaceItemDetails

	/// <summary>
	/// Details of one workspace element. Members marked EmitDefaultValue = false are left out of
	/// the JSON when null, false or an empty Guid.
	/// </summary>
	[DataContract]
	public class WorkspaceItemDetails {
		#region Properties: Public

		/// <summary>
		/// Element identifier.
		/// </summary>
		[DataMember(Name = "id")]
		public Guid Id {
			get; set;
		}

		/// <summary>
		/// Element identifier (Guid).
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId {
			get; set;
		}

		/// <summary>
		/// Element name.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name {
			get; set;
		}

		/// <summary>
		/// Element localizable caption in Dictionary format, like {"1033": "Main", "1049": "Главная"}.
		/// </summary>
		[DataMember(Name = "title", EmitDefaultValue = false)]
		public string Title {
			get; set;
		}

		/// <summary>
		/// Package Id (Guid).
		/// </summary>
		[DataMember(Name = "packageUId")]
		public Guid PackageUId {
			get; set;
		}

		/// <summary>
		/// Package name.
		/// </summary>
		[DataMember(Name = "packageName")]
		public string PackageName {
			get; set;
		}

		/// <summary>
		/// Schema type.
		/// </summary>
		[DataMember(Name = "type")]
		public WorkspaceItemType Type {
			get; set;
		}

		/// <summary>
		/// Who's created the record.
		/// </summary>
		[DataMember(Name = "createdBy", EmitDefaultValue = false)]
		public string CreatedBy {
			get; set;
		}

		/// <summary>
		/// When record was created.
		/// </summary>
		[DataMember(Name = "createdOn", EmitDefaultValue = false)]
		public string CreatedOn {
			get; set;
		}

		/// <summary>
		/// Who modified element last time.
		/// </summary>
		[DataMember(Name = "modifiedBy", EmitDefaultValue = false)]
		public string ModifiedBy {
			get; set;
		}

		/// <summary>
		/// When element was last modified.
		/// </summary>
		[DataMember(Name = "modifiedOn", EmitDefaultValue = false)]
		public string ModifiedOn {
			get; set;
		}

		/// <summary>
		/// Element was changed (environment workspace).
		/// </summary>
		[DataMember(Name = "isChanged")]
		public bool IsChanged {
			get; set;
		}

		/// <summary>
		/// Element is locked.
		/// </summary>
		[DataMember(Name = "isLocked")]
		public bool IsLocked {
			get; set;
		}

		/// <summary>
		/// Element is read only.
		/// </summary>
		[DataMember(Name = "isReadOnly")]
		public bool IsReadOnly {
			get; set;
		}

		/// <summary>
		/// Element status.
		/// </summary>
		[DataMember(Name = "status", EmitDefaultValue = false)]
		public WorkspaceItemStatus Status {
			get; set;
		}

		/// <summary>
		/// Element fully qualified name.
		/// </summary>
		[DataMember(Name = "fullQualifiedName", EmitDefaultValue = false)]
		public string FullQualifiedName {
			get; set;
		}

		/// <summary>
		/// Target framework type.
		/// </summary>
		[DataMember(Name = "isNetStandard")]
		public bool? IsNetStandard {
			get; set;
		}

		/// <summary>
		/// Load on app start NETStandard app.
		/// </summary>
		[DataMember(Name = "loadOnAppStart", EmitDefaultValue = false)]
		public bool? LoadOnAppStart {
			get; set;
		}

		/// <summary>
		/// Schemas values on Assembly.IsPublic
		/// </summary>
		[DataMember(Name = "isPublic")]
		public bool? IsPublic {
			get; set;
		}

		/// <summary>
		/// Schemas property SchemaDBStructure.
		/// </summary>
		[DataMember(Name = "dbStructureModifiedOn", EmitDefaultValue = false)]
		public string DbStructureModifiedOn {
			get; set;
		}

		/// <summary>
		/// Id of parent schema.
		/// </summary>
		[DataMember(Name = "parentUId", EmitDefaultValue = false)]
		public Guid ParentUId {
			get; set;
		}

		/// <summary>
		/// Inheritance type.
		/// </summary>
		[DataMember(Name = "replaceParent", EmitDefaultValue = false)]
		public bool ReplaceParent {
			get; set;
		}

		/// <summary>
		/// Parent caption.
		/// </summary>
		[DataMember(Name = "parentCaption", EmitDefaultValue = false)]
		public string ParentCaption {
			get; set;
		}

		/// <summary>
		/// Element description.
		/// </summary>
		[DataMember(Name = "description", EmitDefaultValue = false)]
		public string Description {
			get; set;
		}

		/// <summary>
		/// Name of the schema manager.
		/// </summary>
		[DataMember(Name = "managerName", EmitDefaultValue = false)]
		public string ManagerName {
			get; set;
		}

		/// <summary>
		/// When element metadata was last modified.
		/// </summary>
		[DataMember(Name = "metaDataModifiedOn", EmitDefaultValue = false)]
		public string MetaDataModifiedOn {
			get; set;
		}

		/// <summary>
		/// Who has locked the element.
		/// </summary>
		[DataMember(Name = "lockedBy", EmitDefaultValue = false)]
		public string LockedBy {
			get; set;
		}

		/// <summary>
		/// Name of DataObject the schema is bound to.
		/// </summary>
		[DataMember(Name = "dataObjectName", EmitDefaultValue = false)]
		public string DataObjectName {
			get; set;
		}

		#endregion
	}

	#endregion

}
