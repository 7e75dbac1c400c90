/*
 * Dashboard requests for a record identified by schema UId and entity id, with a row count; the
 * action variant also carries a list of element ids.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using Norlelia.Web.Http.Abstractions;

	[DataContract]
	[SspServiceAccess("ProcessActionDashboardRequest")]
	public class ProcessActionDashboardRequest : ProcessDashboardRequest
	{
		/// <summary>
		/// Starts as an empty list, so an instance built with new holds no null here.
		/// </summary>
		[DataMember(Name = "elementIds")]
		public List<string> ElementIds { get; set; } = new List<string>();
	}

	[DataContract]
	[SspServiceAccess("ProcessDashboardRequest")]
	public class ProcessDashboardRequest
	{
		/// <summary>
		/// Wire names here are PascalCase, unlike the camelCase names in the other contracts.
		/// </summary>
		[DataMember(Name = "EntitySchemaUId")]
		public Guid EntitySchemaUId { get; set; }

		[DataMember(Name = "EntityId")]
		public Guid EntityId { get; set; }

		[DataMember(Name = "RowCount")]
		public int RowCount { get; set; }
	}
}
