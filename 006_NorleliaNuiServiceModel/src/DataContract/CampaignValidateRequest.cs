/*
 * Campaign validation request: wraps a CampaignSchema through ContractBaseProcessSchema and adds
 * nothing but a parameterless constructor and one that hands the schema to the base.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Core.Campaign;

	#region CampaignValidateRequest

	[DataContract]
	public class CampaignValidateRequest : ContractBaseProcessSchema<CampaignSchema>
	{
		public CampaignValidateRequest()
		{
		}

		public CampaignValidateRequest(CampaignSchema schema) : base(schema)
		{
		}
	}

	#endregion
}
