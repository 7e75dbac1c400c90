/*
 * Pairs a running-process request, keyed by a record and its entity schema, with a response
 * holding a process identifier and name.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Runtime.Serialization;

	/// <summary>
	/// Represents responce container for running process.
	/// </summary>
	[DataContract]
	public class DcmRunningProcessResponse : BaseResponse
	{
		/// <summary>
		/// Wire names in this file are PascalCase, unlike the camelCase used by the neighbouring
		/// contracts.
		/// </summary>
		[DataMember(Name = "UId")]
		public Guid UId { get; set; }

		[DataMember(Name = "Name")]
		public string Name { get; set; }
	}

	/// <summary>
	/// <see cref="DcmRunningProcessRequest"/> contract.
	/// </summary>
	[DataContract]
	[SspServiceAccess("DcmRunningProcessRequest")]
	public class DcmRunningProcessRequest
	{

		#region Properties: Public

		/// <summary>
		/// Identifier of the record the request is about.
		/// </summary>
		[DataMember(Name = "RecordId")]
		public Guid RecordId { get; set; }

		#endregion

		/// <summary>
		/// Entity schema that the record belongs to.
		/// </summary>
		[DataMember(Name = "EntitySchemaUId")]
		public Guid EntitySchemaUId { get; set; }
	}

}
