namespace Norlelia.Core.Campaign
{
	#region Using

	using System;
	using Norlelia.Common;
	using Norlelia.Core.Process;

	#endregion

	#region Class: CampaignSchemaManager

	/// <summary>
	/// Manager of the campaign schemas.
	/// </summary>
	public class CampaignSchemaManager : BaseProcessSchemaManager<CampaignSchema>
	{

		#region Properties: Protected

		protected override string ItemTypeName {
			get {
				return "Campaign";
			}
		}

		#endregion

		#region Properties: Public

		public override string ItemCaption {
			get {
				return new LocalizableString(CampaignConstants.ResourceManagerName, "CampaignSchemaManager.ItemCaption");
			}
		}

		public override string ResourceManagerName {
			get {
				return CampaignConstants.ResourceManagerName;
			}
		}

		#endregion

		#region Methods: Protected

		protected override CampaignSchema InitializeDefSchema() {
			return new CampaignSchema(this);
		}

		protected override IInterpretationValidator<CampaignSchema> CreateInterpretationValidator(
				UserConnection userConnection) {
			return new CampaignInterpretationValidator(userConnection);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Makes a copy of a campaign schema for another campaign: the copy gets a new identifier
		/// and belongs to <paramref name="campaignId"/>.
		/// </summary>
		public ISchemaManagerItem<CampaignSchema> CopySchemaItem(UserConnection userConnection, Guid sourceSchemaUId,
				Guid campaignId) {
			CampaignSchema source = GetInstanceByUId(sourceSchemaUId);
			CampaignSchema copy = source.Copy();
			copy.UId = Guid.NewGuid();
			copy.EntityId = campaignId;
			copy.Name = GenerateItemUniqueName(ItemTypeName);
			return new SchemaManagerItem<CampaignSchema>(this) {
				UId = copy.UId,
				Name = copy.Name,
				Caption = copy.Caption,
				Instance = copy
			};
		}

		/// <summary>
		/// Stores the metadata of a copied campaign schema.
		/// </summary>
		public void SaveSchemaCopy(UserConnection userConnection, ISchemaManagerItem<CampaignSchema> copyItem) {
			SaveSchemaMetaData(copyItem, Guid.NewGuid(), userConnection);
		}

		#endregion

	}

	#endregion

}
