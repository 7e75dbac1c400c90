/*
 * Manages process user task schemas: it creates default schema instances, hands out a code
 * generator bound to its namespace, and seeds schemas with stub override methods whose bodies
 * either call the base implementation or return empty values. AddDefaultMethods calls six private
 * builders, and each one appends a single SchemaMethod with its arguments to schema.Methods,
 * tagged with the schema's UId as the creating schema. A cache group of contract metadata is kept
 * in step with saves and clears. Saving an item calls RemoveContractMetaDataFromCache with the
 * item's package and schema UIds, and Clear expires the whole group.
 */
namespace Norlelia.Core.Process
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Core.CodeGeneration;
	using Norlelia.Core.Store;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	public class ProcessUserTaskSchemaManager : SchemaManager<ProcessUserTaskSchema>
	{

		public ProcessUserTaskSchemaManager()
		{
			// Every generator that GetGenerator creates receives this namespace.
			Namespace = "Norlelia.Core.Process.Configuration";
		}

		#region Properties: Protected

		protected override string ItemTypeName
		{
			get { return "ProcessUserTask"; }
		}

		public override string ItemCaption
		{
			get { return new LocalizableString("Norlelia.Core", "ProcessUserTaskSchemaManager.ItemCaption"); }
		}

		public override string ResourceManagerName
		{
			get { return "Norlelia.Core"; }
		}

		public string MetaDataContractCacheGroupName
		{
			get { return "UserTaskMetaDataContract"; }
		}

		public string MetaDataContractCacheNameTemplate
		{
			// The first placeholder takes the package UId and the second takes the item UId,
			// producing keys of the form pkg:{package}_uid:{item}.
			get { return "pkg:{0}_uid:{1}"; }
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// The generated override only forwards both arguments to the base class. Arguments are
		/// added in the order userConnection, target, which sets the generated parameter order.
		/// </summary>
		private static void AddSynchronizeDynamicParametersMethod(ProcessUserTaskSchema schema) {
			var synchronizeDynamicParametersMethod = new SchemaMethod {
				UId = Guid.NewGuid(),
				Name = "SynchronizeDynamicParameters",
				CreatedInSchemaUId = schema.UId,
				ResultValueTypeName = "void",
				IsOverride = true,
				IsCustom = true,
				Body = @"base.SynchronizeDynamicParameters(userConnection, target);"
			};
			synchronizeDynamicParametersMethod.Arguments.Add(new SchemaMethodArgument {
				UId = Guid.NewGuid(),
				Name = "userConnection",
				CreatedInSchemaUId = schema.UId,
				ValueTypeName = "UserConnection"
			});
			synchronizeDynamicParametersMethod.Arguments.Add(new SchemaMethodArgument {
				UId = Guid.NewGuid(),
				Name = "target",
				CreatedInSchemaUId = schema.UId,
				ValueTypeName = "ProcessUserTaskSchema"
			});
			schema.Methods.Add(synchronizeDynamicParametersMethod);
		}

		/// <summary>
		/// The stub returns an empty string, so by default no execution data is supplied.
		/// </summary>
		private static void AddGetExutionData(ProcessUserTaskSchema schema) {
			var getExutionDataMethod = new SchemaMethod {
				UId = Guid.NewGuid(),
				Name = "GetExecutionData",
				CreatedInSchemaUId = schema.UId,
				ResultValueTypeName = "string",
				IsOverride = true,
				IsCustom = true,
				Body = @"return string.Empty;" 
			};
			schema.Methods.Add(getExutionDataMethod);
		}

		private static void AddGetNotificationData(ProcessUserTaskSchema schema) {
			var getNotificationDataMethod = new SchemaMethod {
				UId = Guid.NewGuid(),
				Name = "GetNotificationData",
				CreatedInSchemaUId = schema.UId,
				ResultValueTypeName = "ProcessElementNotification",
				IsOverride = true,
				IsCustom = true,
				Body = @"return base.GetNotificationData();" 
			};
			schema.Methods.Add(getNotificationDataMethod);
		}

		/// <summary>
		/// No ResultValueTypeName is set here, unlike the other builders. The method is added to
		/// schema.Methods before its argument is attached, but since it is the same object, the
		/// argument still ends up on the stored method.
		/// </summary>
		private static void AddCancelExecutingMethod(ProcessUserTaskSchema schema) {
			var cancelExecutingMethod = new SchemaMethod {
				UId = Guid.NewGuid(),
				Name = "CancelExecuting",
				CreatedInSchemaUId = schema.UId,
				IsOverride = true,
				IsCustom = true,
				Body = @"base.CancelExecuting(parameters);"
			};
			schema.Methods.Add(cancelExecutingMethod);
			cancelExecutingMethod.Arguments.Add(new SchemaMethodArgument {
				UId = Guid.NewGuid(),
				Name = "parameters",
				CreatedInSchemaUId = schema.UId,
				ValueTypeName = "object[]",
				IsParams = true
			});
		}

		private static void AddCompleteExecutingMethod(ProcessUserTaskSchema schema) {
			var completeExecutingMethod = new SchemaMethod {
				UId = Guid.NewGuid(),
				Name = "CompleteExecuting",
				CreatedInSchemaUId = schema.UId,
				ResultValueTypeName = "bool",
				IsOverride = true,
				IsCustom = true,
				Body = @"return base.CompleteExecuting(parameters);"
			};
			schema.Methods.Add(completeExecutingMethod);
			completeExecutingMethod.Arguments.Add(new SchemaMethodArgument {
				UId = Guid.NewGuid(),
				Name = "parameters",
				CreatedInSchemaUId = schema.UId,
				ValueTypeName = "object[]",
				IsParams = true
			});
		}

		/// <summary>
		/// The stub returns a new empty dictionary, so a user task reports no result parameter
		/// values unless this body is replaced.
		/// </summary>
		private static void AddGetResultParameterAllValuesMethod(ProcessUserTaskSchema schema) {
			var getResultParameterAllValuesMethod = new SchemaMethod {
				UId = Guid.NewGuid(),
				Name = "GetResultParameterAllValues",
				CreatedInSchemaUId = schema.UId,
				ResultValueTypeName = "Dictionary<Guid, string>",
				IsOverride = true,
				IsCustom = true,
				Body = @"return new Dictionary<Guid, string>();"
			};
			schema.Methods.Add(getResultParameterAllValuesMethod);
			getResultParameterAllValuesMethod.Arguments.Add(new SchemaMethodArgument {
				UId = Guid.NewGuid(),
				Name = "userConnection",
				CreatedInSchemaUId = schema.UId,
				ValueTypeName = "UserConnection",
				IsParams = false
			});
			getResultParameterAllValuesMethod.Arguments.Add(new SchemaMethodArgument {
				UId = Guid.NewGuid(),
				Name = "schemaUserTask",
				CreatedInSchemaUId = schema.UId,
				ValueTypeName = "ProcessSchemaUserTask",
				IsParams = false
			});
		}

		#endregion

		#region Methods: Protected

		protected override ProcessUserTaskSchema InitializeDefSchema() {
			return new ProcessUserTaskSchema(this);
		}

		protected override void OnItemSaved(SchemaManagerItemAfterSaveEventArgs e) {
			// The base save handling runs first. Only then is this item's cached contract metadata
			// removed, so later reads rebuild it.
			base.OnItemSaved(e);
			this.RemoveContractMetaDataFromCache(e.UserConnection, e.Item.PackageUId, e.Item.UId);
		}

		#endregion

		#region Methods: Public

		public override SchemaCodeGenerator<ProcessUserTaskSchema> GetGenerator(UserConnection userConnection) {
			return new ProcessUserTaskSchemaGenerator(userConnection, Namespace);
		}

		/// Inherited from SchemaManager.
		public override void Initialize(SchemaManagerProvider provider, SchemaManagerProviderConfigurationElement configuration) {
			base.Initialize(provider, configuration);
			// The items flag takes whatever InitializeItems returns, whether it succeeds or not.
			IsItemsInitialized = InitializeItems();
		    // After this, ClearItems runs on every workspace assembly change. Each call to
		    // Initialize adds another subscription.
		    Workspace.WorkspaceAssemblyChanged += ClearItems;
		}

		public override void Clear() {
			base.Clear();
			// Besides the base clearing, this expires every entry in the contract metadata group
			// of the application cache.
			CacheStoreUtilities.ExpireGroup(SystemUserConnection.ApplicationCache, MetaDataContractCacheGroupName);
		}

		/// <summary>
		/// The call order sets the order of methods in schema.Methods. Each builder makes fresh
		/// Guids, so calling this twice on one schema adds a second method of each name with
		/// different UIds.
		/// </summary>
		public virtual void AddDefaultMethods(ProcessUserTaskSchema schema) {
			AddGetResultParameterAllValuesMethod(schema);
			AddCompleteExecutingMethod(schema);
			AddCancelExecutingMethod(schema);
			AddGetExutionData(schema);
			AddSynchronizeDynamicParametersMethod(schema);
			AddGetNotificationData(schema);
		}

		#endregion

	}

}
