#region Using directives

using System.Collections.Generic;
using System.Runtime.Serialization;
using Norlelia.Core.TimelineEntity;

#endregion

namespace Norlelia.Core.ServiceModelContract.TimelineEntity.Models
{
	#region Class: GetTimelineEntitiesRequest

	/// <summary>
	/// Base request to timeline entities.
	/// </summary>
	[DataContract]
	public class GetTimelineEntitiesRequest
	{
		#region Properties: Public

		/// <summary>
		/// Timeline entity schema name.
		/// </summary>
		[DataMember(Name = "schemaName")]
		public string SchemaName { get; set; }

		/// <summary>
		/// Tiles to exclude from the timeline.
		/// </summary>
		[DataMember(Name = "excludedTiles")]
		public List<string> ExcludedTiles { get; set; }

		#endregion
	}

	#endregion
}
