/*
 * Applies the designer's changes to the events process embedded in an entity schema and saves
 * them. CreateDesignItem finds or creates the entity schema's design item. ApplyChanges reads the
 * client's metadata, user code and resources into that schema's EventsProcessSchema. SaveSchema
 * persists the result and records the instance, Id and package in session data under RealUId. The
 * public SaveSchema passes the contract to the inherited Save and then answers that the process
 * must be published. Generated events-class source comes through
 * GetEmbeddedProcessMethodsClassFunc, which defaults to GetEmbeddedProcessMethodsClass.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.Core.Packages;
	using Norlelia.Core.DB;
	using Norlelia.Nui.ServiceModel.DataContract;
	using Norlelia.Nui.ServiceModel.Extensions;
	using ContractEmbeddedProcessSchema = Norlelia.Nui.ServiceModel.DataContract.ContractEmbeddedProcessSchema;
	using EmbeddedProcessSchemaGenerator = Norlelia.Core.Process.EmbeddedProcessSchemaGenerator;

	/// <summary>
	/// Provides methods for working with embedded process schema.
	/// </summary>
	public partial class EmbeddedProcessSchemaDesigner : BaseSchemaDesigner<ContractEmbeddedProcessSchema>,
		IEmbeddedProcessSchemaDesigner
	{
		/// <summary>
		/// Backing field for the source generator; null means the default generator is used.
		/// </summary>
		private Func<Guid, Guid, EntitySchema, string> _getEmbeddedProcessMethodsClassFunc;

		public EmbeddedProcessSchemaDesigner(UserConnection userConnection) : base(userConnection)
		{
		}

		protected override ISchemaManager SchemaManager => UserConnection.EntitySchemaManager;

		/// <summary>
		/// On get, a null delegate is lazily replaced by GetEmbeddedProcessMethodsClass, so
		/// assigning null restores the default. The internal setter lets code in this assembly
		/// substitute its own generator.
		/// </summary>
		internal Func<Guid, Guid, EntitySchema, string> GetEmbeddedProcessMethodsClassFunc
		{
			get => _getEmbeddedProcessMethodsClassFunc ?? (_getEmbeddedProcessMethodsClassFunc
				= GetEmbeddedProcessMethodsClass);
			set => _getEmbeddedProcessMethodsClassFunc = value;
		}

		/// <summary>
		/// Resolves the target of a resource entry: the schema's own UId yields the schema,
		/// otherwise a base element, otherwise a localizable string, and null if none match.
		/// </summary>
		private static object FindElement(EmbeddedProcessSchema schema, Guid itemUId) =>
			(itemUId.Equals(schema.UId) ? (object)schema : schema.BaseElements.FindByUId((itemUId)))
			?? schema.LocalizableStrings.FindByUId(itemUId);

		/// <summary>
		/// Writes the partial class for the resource item's events process schema, using the
		/// resource name and the entity schema manager's namespace.
		/// </summary>
		private static void GeneratePartialClass(SchemaCodeGeneratorResource<EntitySchema> resource,
			GeneratorContext context, UserConnection userConnection) {
			ProcessSchema eventProcessHandlerSchema = resource.Item.EventsProcessSchema;
			EntitySchemaManager manager = userConnection.EntitySchemaManager;
			var eventsGenerator = new EntitySchemaProcessGenerator(userConnection, manager.Namespace);
			eventsGenerator.WritePartialClass(context, eventProcessHandlerSchema, resource.Name);
		}

		/// <summary>
		/// Stamps each base element with the owning schema's manager name and turns logging off for
		/// flow nodes and event sub-processes. Event sub-processes are matched before flow nodes,
		/// so they also get TriggeredByEvent set. Elements of any other type are left unchanged.
		/// </summary>
		private static void AssignOwnerSchemaManagerName(ProcessSchema processSchema) {
			string ownerSchemaManagerName = processSchema.OwnerSchema.Manager.Name;
			foreach (BaseProcessSchemaElement baseElement in processSchema.GetBaseSchemaElements()) {
				switch (baseElement) {
					case ProcessSchemaEventSubProcess eventSubProcess:
						eventSubProcess.TriggeredByEvent = true;
						eventSubProcess.IsLogging = false;
						eventSubProcess.OwnerSchemaManagerName = ownerSchemaManagerName;
						break;
					case ProcessSchemaFlowNode flowNode:
						flowNode.IsLogging = false;
						flowNode.OwnerSchemaManagerName = ownerSchemaManagerName;
						break;
					case ProcessSchemaSequenceFlow sequenceFlow:
						sequenceFlow.OwnerSchemaManagerName = ownerSchemaManagerName;
						break;
					case ProcessSchemaLaneSet laneSet:
						laneSet.OwnerSchemaManagerName = ownerSchemaManagerName;
						break;
					case ProcessSchemaLane lane:
						lane.OwnerSchemaManagerName = ownerSchemaManagerName;
						break;
				}
			}
		}

		/// <summary>
		/// Renames the code generator resource before producing source. For example, schema
		/// "Account" in package "Custom.Sales" gives "Account_Custom_SalesEventsProcess", because
		/// dots in the package name become underscores.
		/// </summary>
		private string GetEmbeddedProcessMethodsClass(Guid itemId, Guid packageUId, EntitySchema schema) {
			var manager = (EntitySchemaManager)SchemaManager;
			var schemaResource = manager.GetSchemaCodeGeneratorResource(schema, itemId);
			string packageName =
				new WorkspaceUtilities(UserConnection.AppConnection).GetPackageNameByUId(packageUId, null).Replace(".", "_");
			var resourceName = $"{schema.Name}_{packageName}EventsProcess";
			schemaResource.Name = resourceName;
			return GetSourceCode(UserConnection, schemaResource, manager);
		}

		/// <summary>
		/// A null UserDefinedCode keeps the schema's existing code, while an empty string
		/// overwrites it.
		/// </summary>
		private void ApplyUserDefinedCodeChanges(ContractEmbeddedProcessSchema schema,
			EmbeddedProcessSchema processSchema) {
			if (schema.UserDefinedCode!= null) {
				processSchema.UserDefinedCode = schema.UserDefinedCode;
			}
		}

		protected override Guid GetParentUId(ContractEmbeddedProcessSchema schema) => schema.ParentSchemaUId;

		/// <summary>
		/// No validation actions run for embedded process schemas.
		/// </summary>
		protected override List<SchemaValidationAction> GetValidationActions() =>
			new List<SchemaValidationAction>();

		/// <summary>
		/// Reuses the design item already held in session for RealUId and creates one only when
		/// none is found. If the manager already has an item with that RealUId, its Id is copied so
		/// the design item refers to the existing record.
		/// </summary>
		protected override ISchemaManagerItem CreateDesignItem(ContractEmbeddedProcessSchema schema) {
			var manager = (EntitySchemaManager)SchemaManager;
			ISchemaManagerItem designItem = manager.FindDesignItem(UserConnection, schema.RealUId)
				?? manager.DesignItem(UserConnection, schema.RealUId);
			IManagerItem item = manager.FindItemByRealUId(schema.RealUId);
			if (item != null) {
				designItem.Id = item.Id;
			}
			return designItem;
		}

		/// <summary>
		/// Saves through the manager, releases localizable values, then stores the instance, item
		/// Id and package UId in session data keyed by RealUId.
		/// </summary>
		protected override void SaveSchema(ContractEmbeddedProcessSchema schema, ISchemaManagerItem designItem) {
			var manager = (EntitySchemaManager)SchemaManager;
			var eventsProcessSchemaItem = (ISchemaManagerItem<EntitySchema>)designItem;
			manager.SaveSchema(eventsProcessSchemaItem, UserConnection, true, true);
			ProcessSchemaDesignerUtilities.ReleaseLocalizableValues(UserConnection.AppConnection,
				eventsProcessSchemaItem.Instance);
			manager.SaveDesignedItemInSessionData(UserConnection, eventsProcessSchemaItem.Instance, schema.RealUId);
			manager.SaveDesignedItemIdInSessionData(UserConnection, schema.RealUId, ((IManagerItem)designItem).Id);
			manager.SaveDesignedItemPackageUIdInSessionData(UserConnection, schema.RealUId, designItem.PackageUId);
		}

		/// <summary>
		/// Inherited elements are captured before the metadata is read and restored afterwards.
		/// Resources are applied last, so FindElement can resolve elements that came from the new
		/// metadata.
		/// </summary>
		protected override void ApplyChanges(ContractEmbeddedProcessSchema schema, ISchemaManagerItem managerItem) {
			var eventsProcessSchemaItem = (ISchemaManagerItem<EntitySchema>)managerItem;
			var eventsProcessSchema = (EmbeddedProcessSchema)eventsProcessSchemaItem.Instance.EventsProcessSchema;
			var inherited = InheritedProcessSchemaElements.GetInheritedElements(eventsProcessSchema);
			var resolver = UserConnection.AppConnection.DesignModeClassResolver;
			using (var reader = new ProcessSchemaDesignDataReader(schema.MetaData, resolver)) {
				// The reader is advanced once before ReadMetaData consumes it.
				reader.Read();
				eventsProcessSchema.ReadMetaData(reader);
			}
			AssignOwnerSchemaManagerName(eventsProcessSchema);
			eventsProcessSchema.PackageUId = schema.PackageUId;
			ApplyUserDefinedCodeChanges(schema, eventsProcessSchema);
			inherited.Restore(eventsProcessSchema);
			eventsProcessSchema.InitializeLocalizableValues();
			ProcessSchemaDesignerUtilities.ApplyResources(resolver, schema.Resources, itemUId =>
				FindElement(eventsProcessSchema, itemUId));
		}

		/// <summary>
		/// Explicit interface member that passes the manager item's Id, package and entity schema
		/// instance to the current generator delegate.
		/// </summary>
		string IEmbeddedProcessSchemaDesigner.GetUserDefinedCode(ISchemaManagerItem item) {
			var entitySchema = (EntitySchema)((IManagerItem)item).Instance;
			return GetEmbeddedProcessMethodsClassFunc(((IManagerItem)item).Id, item.PackageUId, entitySchema);
		}

		/// <summary>
		/// Once Save returns, the response always reports success without errors, marks the process
		/// as not interpretable and includes a publish notice. Exceptions thrown by Save reach the
		/// caller instead.
		/// </summary>
		public EmbeddedProcessSchemaResponse SaveSchema(ContractEmbeddedProcessSchema schema) {
			Save(schema);
			return new EmbeddedProcessSchemaResponse {
				Success = true,
				HasErrors = false,
				IsInterpretable = false,
				ValidatorInfo = new List<string> { "Process must be published" }
			};
		}
	}
}
