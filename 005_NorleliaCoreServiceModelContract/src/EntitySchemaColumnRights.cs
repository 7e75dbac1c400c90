namespace Norlelia.Core.ServiceModelContract
{
	using System;
	using System.Collections.Generic;
	using System.Runtime.Serialization;

	/// <summary>
	/// All rights for one column; the list may be null when absent.
	/// </summary>
	[DataContract]
	public class EntitySchemaColumnRights
	{
		#region Properties: Public

		/// <summary>
		/// The unique identifier of the columns right. New columns rights do not have an identifier.
		/// </summary>
		[DataMember(Name = "columnUId")]
		public Guid ColumnUId { get; set; }

		/// <summary>
		/// Name column for user management right.
		/// </summary>
		[DataMember(Name = "columnCaption")]
		public string ColumnCaption { get; set; }

		/// <summary>
		/// Columns right.
		/// </summary>
		[DataMember(Name = "rights")]
		public List<EntitySchemaColumnRight> Rights { get; set; }

		#endregion
	}
}
