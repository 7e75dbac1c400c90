/*
 * Contract wrapper that carries a CampaignSchema through ContractBaseProcessSchema, adding only
 * pass-through constructors.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Core.Campaign;

	#region ContractCampaignSchema

	[DataContract]
	public class ContractCampaignSchema : ContractBaseProcessSchema<CampaignSchema>
	{
		public ContractCampaignSchema()
		{
		}

		public ContractCampaignSchema(CampaignSchema schema) : base(schema)
		{
		}
	}

	#endregion
}
