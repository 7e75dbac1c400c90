/*
 * Response contracts for campaign schema calls, both built on BaseProcessSchemaResponse and both
 * carrying a warning message under warningInfo.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Runtime.Serialization;
	using Core.Campaign;

	#region CampaignSchemaResponse

	[DataContract]
	public class CampaignSchemaResponse : BaseProcessSchemaResponse
	{
		[DataMember(Name = "warningInfo")]
		public WarningInfo WarningInfo { get; set; }
	}

	#endregion

	#region CampaignValidationResponse

	[DataContract]
	public class CampaignValidationResponse : BaseProcessSchemaResponse
	{
		#region Properties: Public

		/// <summary>
		/// Serialized as isValid, next to the same warningInfo member that the schema response has.
		/// </summary>
		[DataMember(Name = "isValid")]
		public bool IsValid { get; set; }
		
		[DataMember(Name = "warningInfo")]
		public WarningInfo WarningInfo { get; set; }

		#endregion
		
	}
	#endregion
}
