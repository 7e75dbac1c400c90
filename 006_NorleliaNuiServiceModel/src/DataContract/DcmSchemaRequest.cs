namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Core.DcmProcess;

	/// <summary>
	/// Represents request container for the particular DCM schema.
	/// </summary>
	[DataContract]
	[SspServiceAccess("DcmSchemaRequest")]
	public class DcmSchemaRequest : BaseProcessSchemaRequest<DcmSchema>
	{
	}

	/// <summary>
	/// <see cref="DcmSchemaInfoRequest"/> contract.
	/// </summary>
	[DataContract]
	[SspServiceAccess("DcmSchemaInfoRequest")]
	public class DcmSchemaInfoRequest
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets unique identifire of schema.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		#endregion
	}

	/// <summary>
	/// Represents information about a stage of the DCM schema.
	/// </summary>
	[DataContract]
	public class DcmStageInfo
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets identifier of stage record.
		/// </summary>
		[DataMember(Name = "stageRecordId")]
		public Guid StageRecordId { get; set; }

		/// <summary>
		/// Gets or sets unique identifire of stage.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		/// <summary>
		/// Gets or sets color of stage.
		/// </summary>
		[DataMember(Name = "color")]
		public string Color { get; set; }

		/// <summary>
		/// Gets or sets parent stage unique identifier.
		/// </summary>
		[DataMember(Name = "parentStageUId")]
		public Guid ParentStageUId { get; set; }

		/// <summary>
		/// Gets or sets global caption of stage.
		/// </summary>
		[DataMember(Name = "caption")]
		public string Caption { get; set; }

		/// <summary>
		/// Gets or sets a value indicating stage <see cref="Norlelia.Core.DcmProcess.DcmSchemaStage"/> can use
		/// <see cref="Norlelia.Core.DcmProcess.DcmProcessPermission"/>.
		/// </summary>
		[DataMember(Name = "usePermissions")]
		public bool UsePermissions { get; set; }

		/// <summary>
		/// Gets a collection of <see cref="Guid"/> identifiers of allowed permissions to set this stage. 
		/// </summary>
		[DataMember(Name = "permissions")]
		public List<Guid> Permissions { get; set; }

		#endregion
	}

	/// <summary>
	/// Represents information about a connection between stages of the DCM schema.
	/// </summary>
	[DataContract]
	public class DcmStageConnectionInfo
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets source stage unique identifier.
		/// </summary>
		[DataMember(Name = "source")]
		public Guid Source { get; set; }

		/// <summary>
		/// Gets or sets target stage unique identifier.
		/// </summary>
		[DataMember(Name = "target")]
		public Guid Target { get; set; }

		/// <summary>
		/// Gets or sets unique connection identifier.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		#endregion
	}

	/// <summary>
	/// <see cref="DcmSchemaInfoResponse"/> contract.
	/// </summary>
	[DataContract]
	public class DcmSchemaInfoResponse : BaseResponse
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets unique identifire of schema.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		/// <summary>
		/// Gets or sets unique identifire of stage column.
		/// </summary>
		[DataMember(Name = "stageColumnUId")]
		public Guid StageColumnUId { get; set; }

		/// <summary>
		/// Gets or sets unique identifire of entity schema.
		/// </summary>
		[DataMember(Name = "entitySchemaUId")]
		public Guid EntitySchemaUId { get; set; }

		/// <summary>
		/// Gets or sets name of schema.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Gets or sets caption of schema.
		/// </summary>
		[DataMember(Name = "caption")]
		public string Caption { get; set; }

		/// <summary>
		/// Gets or sets stages of schema.
		/// </summary>
		[DataMember(Name = "stages")]
		public List<DcmStageInfo> Stages { get; set; } = new List<DcmStageInfo>();

		/// <summary>
		/// Gets or sets stage connections of schema.
		/// </summary>
		[DataMember(Name = "stageConnections")]
		public List<DcmStageConnectionInfo> StageConnections { get; set; } = new List<DcmStageConnectionInfo>();

		#endregion
	}
}
