/*
 * Requests for managing system settings: insert and update share the SysSettingSaveRequest fields,
 * delete takes a list of Guids, the rights requests take a setting code plus operation codes, and
 * cache clearing carries nothing.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Core;

	[DataContract]
	public class SysSettingSaveRequest
	{
		[DataMember(Name = "id")]
		public Guid Id { get; set; }

		[DataMember(Name = "name")]
		public string Name { get; set; }

		[DataMember(Name = "code")]
		public string Code { get; set; }

		[DataMember(Name = "description")]
		public string Description { get; set; }

		[DataMember(Name = "valueTypeName")]
		public string ValueTypeName { get; set; }

		[DataMember(Name = "isPersonal")]
		public bool IsPersonal { get; set; }
		[DataMember(Name = "isCacheable")]
		public bool IsCacheable { get; set; }

		/// <summary>
		/// Nullable Guid, so this member can be left null while Id cannot.
		/// </summary>
		[DataMember(Name = "referenceSchemaUId")]
		public Guid? ReferenceSchemaUId { get; set; }
		[DataMember(Name = "isSSPAvailable")]
		public bool IsSSPAvailable { get; set; }
	}

	/// <summary>
	/// Insert and update differ only by type; both take every field of SysSettingSaveRequest
	/// unchanged.
	/// </summary>
	[DataContract]
	public class InsertSysSettingRequest : SysSettingSaveRequest
	{
	}

	[DataContract]
	public class UpdateSysSettingRequest : SysSettingSaveRequest
	{
	}

	[DataContract]
	public class DeleteSysSettingRequest
	{
		/// <summary>
		/// A list, so one request can carry several ids.
		/// </summary>
		[DataMember(Name = "primaryColumnValues")]
		public List<Guid> PrimaryColumnValues { get; set; }
	}

	[DataContract]
	public class GetSysSettingsRightsRequest
	{
		[DataMember(Name = "sysSettingsCode")]
		public string SysSettingsCode { get; set; }
	}

	[DataContract]
	public class SetSysSettingsRightsRequest
	{
		[DataMember(Name = "sysSettingsCode")]
		public string SysSettingsCode { get; set; }

		[DataMember(Name = "readOperationCode")]
		public string ReadOperationCode { get; set; }

		[DataMember(Name = "readWriteOperationCode")]
		public string ReadWriteOperationCode { get; set; }
	}

	/// <summary>
	/// No members; the request type alone carries the meaning.
	/// </summary>
	[DataContract]
	public class ClearSysSettingsCacheRequest
	{
	}
}
