#region Using directives

using System;
using System.Runtime.Serialization;

#endregion

namespace Norlelia.Core.ServiceModelContract.RelatedPages.Models
{
	#region Class: RelatedPageDto

	/// <summary>
	/// Represents related page.
	/// </summary>
	[DataContract]
	public class RelatedPageDto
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
		/// Role.
		/// </summary>
		[DataMember(Name = "role")]
		public Guid Role { get; set; }

		/// <summary>
		/// Type column value.
		/// </summary>
		[DataMember(Name = "typeColumnValue")]
		public Guid TypeColumnValue { get; set; }

		#endregion
		
	}

	#endregion
}
