/*
 * Service that returns user-task schema contracts to the designer and resets their cache.
 * Contracts are looked up in the manager's cache by package UId and schema UId. On a miss, the
 * design schema is loaded from metadata for the package, synchronized with the runtime instance's
 * dynamic parameters, and turned into a contract with metadata text and resources. That contract
 * is stored back in the cache. The reset endpoints drop selected or all cached contracts, then
 * clear the entity query definition cache for the manager; a static lock serializes all three
 * endpoints.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Packages;
	using Norlelia.Core.Process;
	using Norlelia.Nui.ServiceModel.DataContract;
	using ServiceStack.ServiceHost;

	/// <summary>
	/// Service for working with process user task schema manager.
	/// </summary>
	public class ProcessUserTaskSchemaManagerService : BaseProcessManagerService
	{
		#region Fields: Private

		private static readonly object _syncObject = new object();

		#endregion

		#region Properties: Protected

		protected ProcessUserTaskSchemaManager ProcessUserTaskSchemaManager {
			get {
				return UserConnection.ProcessUserTaskSchemaManager;
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Side effect: the new contract is cached, so the next request for the same package and
		/// UId skips loading.
		/// </summary>
		private ContractProcessUserTaskSchema CreateContractProcessUserTaskSchema(ProcessUserTaskSchema schema) {
			var result = new ContractProcessUserTaskSchema(schema) {
				MetaData = ProcessUserTaskSchemaManager.GetReadableSchemaMetaDataText(schema, UserConnection,
					true, true),
				Resources = GetSchemaResources(schema, false)
			};
			schema.ProcessUserTaskSchemaManager.AddContractMetaDataToCache(UserConnection, schema.PackageUId, schema.UId,
				result);
			return result;
		}

		/// <summary>
		/// The design schema is loaded first for the package workspace id. Then the runtime
		/// instance with the same UId synchronizes dynamic parameters with it before it is
		/// returned.
		/// </summary>
		private ProcessUserTaskSchema GetProcessUserTaskSchema(ProcessUserTaskSchemaManager manager,
				ISchemaManagerItem<ProcessUserTaskSchema> managerItem) {
			Guid packageId = GetPackageIdByUId(managerItem);
			ProcessUserTaskSchema schema = GetDesignProcessUserTaskSchema(manager, managerItem, packageId);
			manager.GetInstanceByUId(managerItem.UId).SynchronizeDynamicParameters(UserConnection, schema);
			return schema;
		}

		#endregion

		#region Methods: Protected

		protected virtual ProcessUserTaskSchema GetDesignProcessUserTaskSchema(ProcessUserTaskSchemaManager manager,
				ISchemaManagerItem<ProcessUserTaskSchema> managerItem, Guid packageId) {
			return manager.GetItemFromMetaData(managerItem.UId, UserConnection, true, packageId).Instance;
		}

		protected virtual Guid GetPackageIdByUId(ISchemaManagerItem<ProcessUserTaskSchema> managerItem) {
			return WorkspaceUtilities.GetPackageIdByUId(managerItem.PackageUId, UserConnection);
		}

		#endregion

		#region Methods: Public

		/// <exclude/>
		public AllSchemaResponse<ContractProcessUserTaskSchema> Post(ProcessUserTaskSchemaRequest request) {
			lock (_syncObject) {
				var response = new AllSchemaResponse<ContractProcessUserTaskSchema> {
					Schemas = new List<ContractProcessUserTaskSchema>()
				};
				ProcessUserTaskSchemaManager manager = ProcessUserTaskSchemaManager;
				// Each entry must have a "uId" key holding a Guid text. Contracts are returned in
				// request order, and an exception on any item escapes without a response.
				foreach (Dictionary<string, string> itemData in request.ItemsData) {
					var uId = new Guid(itemData["uId"]);
					ISchemaManagerItem<ProcessUserTaskSchema> managerItem = manager.GetItemByUId(uId);
					ContractProcessUserTaskSchema contract =
						manager.GetContractMetaDataFromCache<ContractProcessUserTaskSchema>(UserConnection, managerItem.PackageUId, uId);
					if (contract == null) {
						ProcessUserTaskSchema schema = GetProcessUserTaskSchema(manager, managerItem);
						contract = CreateContractProcessUserTaskSchema(schema);
					}
					response.Schemas.Add(contract);
				}
				response.Success = true;
				return response;
			}
		}

		/// <exclude/>
		public SchemaDesignerResponse Post(ProcessUserTaskSchemaResetRequest request) {
			lock (_syncObject) {
				ProcessUserTaskSchemaManager manager = ProcessUserTaskSchemaManager;
				foreach (Dictionary<string, string> itemData in request.ItemsData) {
					var uId = new Guid(itemData["uId"]);
					ISchemaManagerItem managerItem = manager.GetItemByUId(uId);
					// Entries are removed by package UId and UId, the same keys used when
					// contracts are cached.
					manager.RemoveContractMetaDataFromCache(UserConnection, managerItem.PackageUId, managerItem.UId);
				}
				EntitySchemaQuery.ClearDefCach("ProcessUserTaskSchemaManager");
				return new SchemaDesignerResponse {Success = true};
			}
		}

		/// <exclude/>
		public SchemaDesignerResponse Post(ProcessUserTaskSchemaResetAllRequest request) {
			lock (_syncObject) {
				ProcessUserTaskSchemaManager.ClearContractMetaDataCache(UserConnection);
				EntitySchemaQuery.ClearDefCach("ProcessUserTaskSchemaManager");
				return new SchemaDesignerResponse {Success = true};
			}
		}

		#endregion
	}
}
