/*
 * Carries multi-instance statistics per process, keyed by Guid, back to the client as a data
 * contract whose members serialize under explicit names.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Core.DB;
	using Norlelia.Core.ServiceModelContract;

	#region Class: ProcessMultiInstanceStatisticsInfoResponse

	/// <summary>
	/// Response from back-end after getting statistic info about process.
	/// </summary>
	[DataContract]
	public class ProcessMultiInstanceStatisticsInfoResponse : BaseResponse
	{

		#region Constructors: Public

		public ProcessMultiInstanceStatisticsInfoResponse() {
			// The response starts unsuccessful, so whoever fills StatisticInfo must also set
			// Success.
			Success = false;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Statistic info dictionary.
		/// </summary>
		[DataMember(Name = "statisticInfo")]
		public Dictionary<Guid, MultiInstanceStatisticsInfo> StatisticInfo {
			// The constructor does not initialize this, so it stays null until a caller assigns a
			// dictionary.
			get; set;
		}

		#endregion
	}

	#endregion
	
}
