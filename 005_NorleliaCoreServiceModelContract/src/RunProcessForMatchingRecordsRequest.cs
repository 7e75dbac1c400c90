namespace Norlelia.Core.ServiceModelContract
{
	using System.Collections.Generic;
	using System.Runtime.Serialization;
	using System;
	using Norlelia.Common;

	/// <summary>
	/// Runs the process for each record of EntitySchemaName that matches FilterConfig, ordered by
	/// SortingColumns; records whose primary column value is in the exclusion list are skipped,
	/// which starts empty.
	/// </summary>
	[DataContract]
	public class RunProcessForMatchingRecordsRequest : BaseRunProcessForEachValueRequest
	{
		#region Properties: Public
		
		/// <summary>
		/// Entity schema name.
		/// </summary>
		[DataMember(Name = "entitySchemaName")]
		public string EntitySchemaName {get; set;}
		
		/// <summary>
		/// Filter condition JSON configuration.
		/// </summary>
		[DataMember(Name = "filterConfig")]
		public string FilterConfig {get; set;}
		
		/// <summary>
		/// Columns sorting configuration.
		/// </summary>
		[DataMember(Name = "sortingColumns")]
		public List<SortingColumn> SortingColumns {get; set;}
		
		/// <summary>
		/// Values of primary columns, that should be excluded from the result.
		/// </summary>
		[DataMember(Name = "primaryColumnValuesToExclude")]
		public List<Guid> PrimaryColumnValuesToExclude { get; set; } = new List<Guid>();

		#endregion
	}

	/// <summary>
	/// One sort column: column path, direction, and its position among the sort columns.
	/// </summary>
	[DataContract]
	public class SortingColumn {
		#region Properties: Public

		[DataMember(Name = "path")]
		public string Path {get; set;}

		[DataMember(Name = "direction")]
		public OrderDirection Direction { get; set; }

		[DataMember(Name = "position")]
		public int Position { get; set; }

		#endregion
	}
}
