/*
 * Declares the response contracts for system setting operations. Each derives from BaseResponse;
 * only insert and rights retrieval add fields of their own.
 */
using System;
using System.Runtime.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Core.ServiceModelContract;

	[DataContract]
	public class InsertSysSettingResponse : BaseResponse
	{
		/// <summary>
		/// Id is the identifier of the setting that was inserted.
		/// </summary>
		[DataMember(Name = "id")]
		public Guid Id { get; set; }
	}

	[DataContract]
	public class UpdateSysSettingResponse : BaseResponse
	{
	}

	[DataContract]
	public class DeleteSysSettingResponse : BaseResponse
	{
	}

	/// <summary>
	/// Returns the operation codes tied to read access and to read and write access on settings.
	/// </summary>
	[DataContract]
	public class GetSysSettingsRightsResponse : BaseResponse
	{

		[DataMember(Name = "readOperationCode")]
		public string ReadOperationCode {
			get;
			set;
		}

		[DataMember(Name = "readWriteOperationCode")]
		public string ReadWriteOperationCode {
			get;
			set;
		}
	}

	[DataContract]
	public class SetSysSettingsRightsResponse : BaseResponse
	{
	}

	[DataContract]
	public class ClearSysSettingsCacheResponse : BaseResponse
	{
	}
}
