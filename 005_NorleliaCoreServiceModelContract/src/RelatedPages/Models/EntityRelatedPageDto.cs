#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

#endregion

namespace Norlelia.Core.ServiceModelContract.RelatedPages.Models
{
	#region Class: EntityRelatedPageDto

	/// <summary>
	/// Represents related page.
	/// </summary>
	[DataContract]
	public class EntityRelatedPageDto
	{

		#region Properties: Public

		/// <summary>
		/// Primary column for related page record.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		/// <summary>
		/// Name.
		/// </summary>
		[DataMember(Name = "name")]
		public string Name { get; set; }

		/// <summary>
		/// Caption.
		/// </summary>
		[DataMember(Name = "caption")]
		public string Caption { get; set; }
		
		/// <summary>
		/// Related page to entity page.
		/// </summary>
		[DataMember(Name = "relatedPages")]
		public List<RelatedPageDto> RelatedPages { get; set; }

		#endregion
	}

	#endregion
}
