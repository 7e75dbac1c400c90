namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;
	using Norlelia.Core.DB;
	using Norlelia.Core.ServiceModelContract;

	#region Class: ProcessStatisticInfoResponse

	/// <summary>
	/// Response from back-end after getting statistic info about process.
	/// </summary>
	[DataContract]
	public class ProcessStatisticInfoResponse : BaseResponse
	{

		#region Constructors: Public

		/// <summary>
		/// Starts as a failure so that the response reports unsuccessful unless the handler sets
		/// Success to true after filling the statistics.
		/// </summary>
		public ProcessStatisticInfoResponse() {
			Success = false;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Statistic info dictionary.
		/// </summary>
		[DataMember(Name = "statisticInfo")]
		public Dictionary<Guid, int> StatisticInfo {
			// Keyed by process element id, one count per element. Stays null until assigned, so
			// consumers must handle a missing dictionary.
			get; set;
		}

		#endregion
	}

	#endregion
	
}
