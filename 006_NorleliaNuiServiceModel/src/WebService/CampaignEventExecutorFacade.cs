/*
 * Raises campaign lifecycle events through a CampaignEventExecutor that each facade creates for
 * its user connection, and names each event by its handler interface type. Save wraps a supplied
 * save delegate between before-save and after-save events. The other public methods each raise a
 * single event.
 */
namespace Norlelia.Nui.ServiceModel.WebService
{
	using System;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Campaign;
	using Norlelia.Core.Campaign.EventHandler;
	using Norlelia.Nui.ServiceModel.DataContract;

	public class CampaignEventExecutorFacade
	{
		private readonly CampaignEventExecutor _executorInstance;

		internal CampaignEventExecutorFacade(UserConnection userConnection)
		{
			_executorInstance = new CampaignEventExecutor(userConnection);
		}

		/// <summary>
		/// Each call builds a new facade and executor; none is cached.
		/// </summary>
		public static CampaignEventExecutorFacade Instance(UserConnection userConnection)
		{
			return new CampaignEventExecutorFacade(userConnection);
		}

		/// <summary>
		/// The before-save event fires first and the delegate runs next. The after-save event fires
		/// only if the delegate returns without throwing.
		/// </summary>
		public void Save(Action<ContractBaseProcessSchema<CampaignSchema>, ISchemaManagerItem> baseSave,
				ContractBaseProcessSchema<CampaignSchema> schema, ISchemaManagerItem designItem)
		{
			var campaignSchema = (CampaignSchema)designItem.Instance;
			_executorInstance.HandleEvent(campaignSchema, typeof(IOnCampaignBeforeSave));
			baseSave(schema, designItem);
			_executorInstance.HandleEvent(campaignSchema, typeof(IOnCampaignAfterSave));
		}

		public void Validate(CampaignSchema campaignSchema)
		{
			_executorInstance.HandleEvent(campaignSchema, typeof(IOnCampaignValidate));
		}

		public void Start(CampaignSchema campaignSchema)
		{
			_executorInstance.HandleEvent(campaignSchema, typeof(IOnCampaignStart));
		}
		public void Finalize(CampaignSchema campaignSchema)
		{
			_executorInstance.HandleEvent(campaignSchema, typeof(IOnCampaignFinalize));
		}

		public void Stop(CampaignSchema campaignSchema)
		{
			_executorInstance.HandleEvent(campaignSchema, typeof(IOnCampaignStop));
		}

		public void Delete(CampaignSchema campaignSchema)
		{
			_executorInstance.HandleEvent(campaignSchema, typeof(IOnCampaignDelete));
		}

		public void Copy(CampaignSchema campaignSchema)
		{
			_executorInstance.HandleEvent(campaignSchema, typeof(IOnCampaignCopy));
		}
	}
}
