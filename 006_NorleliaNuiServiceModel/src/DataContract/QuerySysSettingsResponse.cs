/*
 * Responses for reading and posting system settings, both built on the local BaseResponse.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Nui.ServiceModel.DataContract.JsonConverters;
	using Core.Entities;

	[DataContract]
	public class QuerySysSettingsResponse : BaseResponse
	{
		[DataMember(Name = "values")]
		public Dictionary<string, QuerySysSettingsItem> Values { get; set; }

		/// <summary>
		/// Two string arrays kept apart from Values: settings not found and settings restricted.
		/// </summary>
		[DataMember(Name = "notFoundSettings")]
		public string[] NotFoundSettings { get; set; }

		[DataMember(Name = "restrictedSettings")]
		public string[] RestrictedSettings { get; set; }
	}

	[DataContract]
	public class PostSysSettingsValuesResponse : BaseResponse
	{
		/// <summary>
		/// Maps each string key to a bool save result.
		/// </summary>
		[DataMember(Name = "saveResult")]
		public Dictionary<string, bool> SaveResult { get; set; }
	}
}
