/*
 * Designer for campaign schemas built on the generic process designer. It supplies the campaign
 * schema manager and campaign-specific steps for reusing existing items, saving, copying and
 * building a schema from contract data. Saving hands the base save to the campaign executor.
 * Copying runs the executor's Copy before the copy is stored, all inside one database transaction.
 */
using Norlelia.Core;
using Norlelia.Core.Campaign;
using Norlelia.Core.DB;
using Norlelia.Nui.ServiceModel.DataContract;

namespace Norlelia.Nui.ServiceModel.WebService
{
	#region Class: CampaignSchemaDesigner

	public class CampaignSchemaDesigner : BaseProcessSchemaDesigner<CampaignSchema>
	{
		#region Constructors: Public

		public CampaignSchemaDesigner(UserConnection userConnection) : base(userConnection) {
		}

		#endregion

		#region Properties: Protected

		protected override ISchemaManager SchemaManager {
			get {
				// Looked up by name on each access rather than cached.
				return UserConnection.GetSchemaManager("CampaignSchemaManager");
			}
		}

		protected CampaignSchemaManager CampaignSchemaManager {
			get {
				return SchemaManager as CampaignSchemaManager;
			}
		}

		#endregion

		#region Methods: Protected

		protected override ISchemaManagerItem GetExistingManagerItem(ContractBaseProcessSchema<CampaignSchema> schema,
				ISchemaManagerItem existingManagerItem) {
			// The shallow clone keeps the existing item's other settings but gets its own new
			// descriptor and a new empty CampaignSchema, so changes applied to the result do not
			// reach the existing item's instance.
			var result = (ISchemaManagerItem<CampaignSchema>)
				((ISchemaManagerItem<CampaignSchema>)existingManagerItem).CloneShallow();
			result.Descriptor = new SchemaManagerItemDescriptor();
			result.Instance = new CampaignSchema(SchemaManager);
			return result;
		}

		protected override void SaveSchema(ContractBaseProcessSchema<CampaignSchema> schema,
				ISchemaManagerItem designItem) {
			ISchemaManagerItem<CampaignSchema> initialSchemaManagerItem =
				CampaignSchemaManager.GetItemFromMetaData(schema.UId, UserConnection);
			// When a stored version with the same UId exists, its instance is attached to the
			// design instance as InitialSchema; otherwise the property is left as it was.
			if (initialSchemaManagerItem != null) {
				var campaignSchema = designItem.Instance as CampaignSchema;
				campaignSchema.InitialSchema = initialSchemaManagerItem.SafeInstance;
			}
			// Rather than calling base.SaveSchema directly, the method hands it as a delegate to
			// the executor's Save together with the schema and the item.
			CampaignEventExecutorFacade.Instance(UserConnection).Save(base.SaveSchema, schema, designItem);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Копирует схему с заданным в параметре <see cref="CampaignSchema.UId"/>
		/// </summary> 
		public void CopySchema(System.Guid campaignId, System.Guid sourceSchemaUId) {
			ISchemaManagerItem<CampaignSchema> copyManagerItem;
			// Copying, executor processing and saving share one transaction: any exception rolls
			// all of them back and is rethrown. InitializeItem runs only after a successful
			// commit.
			using (DBExecutor dbExecutor = UserConnection.CreateDbExecutor()) {
				dbExecutor.StartTransaction();
				try {
					copyManagerItem =
					CampaignSchemaManager.CopySchemaItem(UserConnection, sourceSchemaUId, campaignId);
					CampaignEventExecutorFacade.Instance(UserConnection).Copy(copyManagerItem.Instance);
					CampaignSchemaManager.SaveSchemaCopy(UserConnection, copyManagerItem);
					dbExecutor.CommitTransaction();
				} catch {
					dbExecutor.RollbackTransaction();
					throw;
				}
			}
			CampaignSchemaManager.InitializeItem(copyManagerItem.Instance.UId);
		}

		public CampaignSchema GetCampaignSchemaByMetaData(ContractBaseProcessSchema<CampaignSchema> schema) {
			// A contract without a name gets a generated unique name. Each call creates a new item
			// with a fresh Guid, so repeated calls never return the same instance.
			string baseSchemaName = string.IsNullOrEmpty(schema.Name)
				? SchemaManager.GenerateItemUniqueName(SchemaManager.ItemName)
				: schema.Name;
			ISchemaManagerItem campaignManagerItem = SchemaManager.CreateSchema(baseSchemaName, null,
				UserConnection, System.Guid.NewGuid(), false);
			ApplyChanges(schema, campaignManagerItem);
			return (CampaignSchema)campaignManagerItem.Instance;

		}

		#endregion

	}

	#endregion
}
