/*
 * Declares the serializable request contracts that clients send to schema designer services.
 * Schemas are identified by UId, with a package UId added for design time requests and a name for
 * runtime ones. User task requests carry lists of string maps, and the remove and design requests
 * reuse the entity schema request shape unchanged. Every member is serialized under the name set
 * in its DataMember attribute.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	/// <summary>
	/// The TSchema type argument must derive from BaseSchema; no member uses it, so it only tells
	/// the closed request types apart.
	/// </summary>
	[DataContract]
	public class BaseSchemaRequest<TSchema> where TSchema : BaseSchema
	{
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }
		
		[DataMember(Name = "packageUId")]
		public Guid PackageUId { get; set; }
	}

	/// <summary>
	/// The runtime variant carries a schema UId without a package UId.
	/// </summary>
	[DataContract]
	public class BaseRuntimeSchemaRequest<TSchema> where TSchema : BaseSchema {
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }
	}
	
	[DataContract]
	[SspServiceAccess("EntitySchemaRequest")]
	public class EntitySchemaRequest : BaseSchemaRequest<EntitySchema>
	{
	}
	
	[DataContract]
	[SspServiceAccess("RuntimeEntitySchemaRequest")]
	public class RuntimeEntitySchemaRequest : BaseRuntimeSchemaRequest<EntitySchema> {
		[DataMember(Name = "name")]
		public string Name { get; set; }
	}

	[DataContract]
	[SspServiceAccess("ProcessUserTaskSchemaRequest")]
	public class ProcessUserTaskSchemaRequest
	{
		/// <summary>
		/// Each entry is one item's data as a map from string key to string value.
		/// </summary>
		[DataMember(Name = "itemsData")]
		public List<Dictionary<string, string>> ItemsData { get; set; }
	}

	/// <summary>
	/// Inherits ItemsData, so a reset request has the same serialized shape as the base user task
	/// request.
	/// </summary>
	[DataContract]
	public class ProcessUserTaskSchemaResetRequest : ProcessUserTaskSchemaRequest { }

	[DataContract]
	public class ProcessUserTaskSchemaResetAllRequest { }

	[DataContract]
	[SspServiceAccess("RemoveEntitySchemaRequest")]
	public class RemoveEntitySchemaRequest : EntitySchemaRequest
	{
	}

	[DataContract]
	[SspServiceAccess("DesignEntitySchemaRequest")]
	public class DesignEntitySchemaRequest : EntitySchemaRequest
	{
	}
}
