/*
 * Closes the generic process schema request and remove request bases over CampaignSchema; neither
 * class adds members, so all fields come from the bases.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Core;
	using Core.Campaign;
	using Core.Factories;

	#region CampaignSchemaRequest

	[DataContract]
	public class CampaignSchemaRequest : BaseProcessSchemaRequest<CampaignSchema>
	{
	}

	#endregion

	#region RemoveCampaignRequest

	[DataContract]
	public class RemoveCampaignSchemaRequest : RemoveBaseProcessSchemaRequest<CampaignSchema>
	{
	}

	#endregion
}
