/*
 * Settings read result item with id, name and code, a cacheable flag, the value and its display
 * form, and type information; the second type returns a list of profile keys.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Newtonsoft.Json;
	using Norlelia.Nui.ServiceModel.DataContract.JsonConverters;
	using Norlelia.UI.WebControls.ResourceHandlers;

	[DataContract]
	public class QuerySysSettingsItem
	{
		#region Properties: Public

		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "code")]
		public string Code { get; set; }

		[DataMember(Name = "isCacheable")]
		public bool IsCacheable { get; set; }

		/// <summary>
		/// Value and DisplayValue are typed as object, so their wire form follows whatever is
		/// assigned; DataValueType and TypeName travel alongside them.
		/// </summary>
		[DataMember(Name = "value")]
		public object Value { get; set; }

		[DataMember(Name = "displayValue")]
		public object DisplayValue { get; set; }

		[DataMember(Name = "dataValueType")]
		public DataValueType DataValueType { get; set; }

		[DataMember(Name = "typeName")]
		public string TypeName { get; set; }

		#endregion
	}

	[DataContract]
	public class QueryProfileKeysResponse
	{
		/// <summary>
		/// Serialized as keys; holds the profile keys as plain strings.
		/// </summary>
		[DataMember(Name = "keys")]
		public List<string> Keys { get; set; }
	}
}
