namespace Norlelia.Core.DcmProcess
{
	using System;
	using System.Reflection;
	using System.Security;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;

	#region Class: DcmSchemaManager

	/// <summary>
	/// Manager of the dynamic case management process schema.
	/// </summary>
	public class DcmSchemaManager : BaseProcessSchemaManager<DcmSchema>
	{
		#region Constants: Resource

		/// <summary>
		/// Name of resource group of <see cref="DcmSchemaManager"/> entries.
		/// </summary>
		private const string ResourceGroupName = "Norlelia.Core";

		#endregion

		#region Properties: Protected

		/// <summary>
		/// <see cref="IMetaItem.ItemTypeName"/>
		/// </summary>
		protected override string ItemTypeName {
			get {
				// Item type name reported by this manager for dynamic case schemas.
				return "Case";
			}
		}

		/// <summary>
		/// <see cref="ISchemaManager.CanUseUserProperties"/>
		/// </summary>
		protected override bool CanUseUserProperties {
			get {
				return true;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// <see cref="ISchemaManager.ItemCaption"/>
		/// </summary>
		public override string ItemCaption {
			get {
				// The caption is resolved from the shared resource group through the
				// "DcmSchemaManager.ItemCaption" key.
				return new LocalizableString(ResourceGroupName, "DcmSchemaManager.ItemCaption");
			}
		}

		/// <summary>
		/// <see cref="ISchemaManager.ResourceManagerName"/>
		/// </summary>
		public override string ResourceManagerName {
			get {
				return ResourceGroupName;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// <see cref="BaseSchemaManager{TSchema}.InitializeDefSchema()"/>
		/// </summary>
		protected override DcmSchema InitializeDefSchema() {
			return new DcmSchema(this);
		}

		/// <summary>
		/// <see cref="BaseProcessSchemaManager{DcmSchema}.CreateInterpretationValidator(UserConnection)"/>
		/// </summary>
		protected override IInterpretationValidator<DcmSchema> CreateInterpretationValidator(
				UserConnection userConnection) {
			return new DcmInterpretationValidator(userConnection);
		}

		/// <summary>
		/// <see cref="BaseSchemaManager{TSchema}.GetSchemaSources(TSchema, Guid, UserConnection)"/>
		/// </summary>
		protected override EntityCollection GetSchemaSources(DcmSchema schema, Guid schemaId,
				UserConnection userConnection) {
			// Schema info is actualized before the source collection is created, so the sources
			// are built from current schema data.
			ActualizeSchemaInfo(schema, schemaId, userConnection);
			return SchemaCodeGenerator<DcmSchema>.CreateSourcesEntityCollection(userConnection);
		}

		/// <summary>
		/// <see cref="SchemaManager{TSchema}.CreateSchemaInstance(UserConnection, ISchemaManagerItem, Assembly)"/>
		/// </summary>
		protected override DcmSchema CreateSchemaInstance(ISchemaManagerItem schemaManagerItem, Assembly assembly) {
			// Instances come from stored metadata by UId; the assembly argument is never used
			// here.
			return FindInstanceFromMetaData(schemaManagerItem.UId);
		}

		/// <summary>
		/// Each item gets a fresh descriptor, so a new item never shares one with another item.
		/// </summary>
		protected override ISchemaManagerItem<DcmSchema> CreateItem() {
			return new DcmSchemaManagerItem(this) {
				Descriptor = new SchemaManagerItemDescriptor()
			};
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Throws or fails on null if no item exists for the id, since the instance is read without
		/// a check.
		/// </summary>
		internal virtual DcmSchema GetInstanceById(Guid schemaId) {
			return GetItemById(schemaId).Instance;
		}

		#endregion

		#region Methods: Protected Internal

		/// <summary>
		/// Checks that the current user is allowed to manage dynamic case schemas.
		/// </summary>
		protected internal override bool CheckOperationUserRights(UserConnection userConnection) {
			// Rights are granted only when both hold: the connection is of the General user type
			// and the "CanManageDcm" operation is allowed. Any other case throws, so the method
			// never returns false.
			bool isGeneralConnection = userConnection.CurrentUser.ConnectionType == UserType.General;
			if (!isGeneralConnection || !userConnection.DBSecurityEngine.GetCanExecuteOperation("CanManageDcm")) {
				throw new SecurityException(new LocalizableString(ResourceGroupName, "SchemaManager.Exception.NoRightForModify"));
			}
			return true;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Enables or disables the case schema and saves it; a schema already in that state is left as it is.
		/// </summary>
		public void SetEnabled(Guid schemaUId, bool enabled) {
			ISchemaManagerItem<DcmSchema> item = GetItemByUId(schemaUId);
			DcmSchema schema = item.Instance;
			if (schema.Enabled == enabled) {
				return;
			}
			schema.Enabled = enabled;
			SaveSchema(item, SystemUserConnection, false, false);
		}

		/// <summary>
		/// <see cref="ProcessSchemaManager{TSchema}.GetInstanceByUId(Guid)"/>.
		/// </summary>
		public override DcmSchema GetInstanceByUId(Guid schemaUId) {
			// Like the id and name lookups, there is no null check on the found item.
			return GetItemByUId(schemaUId).Instance;
		}

		/// <summary>
		/// <see cref="ProcessSchemaManager{TSchema}.GetInstanceByName(string)"/>.
		/// </summary>
		public override DcmSchema GetInstanceByName(string name) {
			return GetItemByName(name).Instance;
		}

		#endregion
	}

	#endregion
}
