/*
 * Request shapes for system settings and user profiles: reading settings by a list of names,
 * reading one profile key or the list of keys, posting one setting value or many, and querying
 * module descriptors. Most of these types carry an SspServiceAccess name.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Nui.ServiceModel.DataContract.JsonConverters;
	using Norlelia.UI.WebControls.ResourceHandlers;
	using Norlelia.Web.Http.Abstractions;
	using Newtonsoft.Json;

	[SspServiceAccess("QuerySysSettings")]
	public class QuerySysSettings
	{
		#region Properties: Public

		public List<string> SysSettingsNameCollection { get; set; }

		public string ColumnName { get; set; }

		public bool ContinueIfError{ get; set; }

		#endregion
	}

	[DataContract]
	[SspServiceAccess("QueryProfile")]
	public class QueryProfile
	{
		#region Properties: Public

		[DataMember(Name = "key")]
		public string Key { get; set; }

		#endregion
	}

	/// <summary>
	/// Has no members; the body carries no data.
	/// </summary>
	[DataContract]
	[SspServiceAccess("QueryProfileKeys")]
	public class QueryProfileKeys
	{
	}

	/// <summary>
	/// Exposes the UserProfile type under an SspServiceAccess name without adding members.
	/// </summary>
	[SspServiceAccess("UserProfile")]
	public class SspUserProfile : UserProfile
	{
	}

	public class PostSysSettingsValue
	{
		[DataMember(Name = "code")]
		public string Code { get; set; }
		[DataMember(Name = "value")]
		public object Value { get; set; }
		[DataMember(Name = "isPersonal")]
		public bool IsPersonal { get; set; }
	}

	public class PostSysSettingsValues
	{
		/// <summary>
		/// Many settings in one dictionary of string keys to values, with one IsPersonal flag
		/// shared by every entry.
		/// </summary>
		[DataMember(Name = "sysSettingsValues")]
		public Dictionary<string, object> SysSettingsValues { get; set; }
		[DataMember(Name = "isPersonal")]
		public bool IsPersonal { get; set; }
	}

	/// <summary>
	/// Derives from List&lt;string&gt;, so the request itself is the list of strings.
	/// </summary>
	[SspServiceAccess("QueryModuleDescriptors")]
	public class QueryModuleDescriptors: List<string>
	{
	}
}
