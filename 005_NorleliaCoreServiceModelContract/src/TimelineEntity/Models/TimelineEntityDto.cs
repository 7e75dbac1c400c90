#region Using directives

using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Norlelia.Core.TimelineEntity;
using ComparisonType = System.Nullable<int>;

#endregion

namespace Norlelia.Core.ServiceModelContract.TimelineEntity.Models
{
	#region Class: TimelineEntityDto

	/// <summary>
	/// DTO for timeline entity.
	/// </summary>
	[DataContract]
	public class TimelineEntityDto
	{
		/// <summary>
		/// Timeline entity unique identifier.
		/// </summary>
		[DataMember(Name = "uId")]
		public Guid UId { get; set; }

		/// <summary>
		/// Entity schema name.
		/// </summary>
		[DataMember(Name = "schemaName")]
		public string SchemaName { get; set; }

		/// <summary>
		/// Entity type column name.
		/// </summary>
		[DataMember(Name = "typeColumnValueName")]
		public string TypeColumnValueName { get; set; }

		/// <summary>
		/// Entity sort column name.
		/// </summary>
		[DataMember(Name = "sortColumn")]
		public string SortColumn { get; set; }

		/// <summary>
		/// Owner column name.
		/// </summary>
		[DataMember(Name = "ownerColumn")]
		public string OwnerColumn { get; set; }

		/// <summary>
		/// List of predefined columns.
		/// </summary>
		[DataMember(Name = "predefinedColumns")]
		public List<TimelineColumnLayout> PredefinedColumns { get; set; }

		/// <summary>
		/// Default timeline filter.
		/// </summary>
		[DataMember(Name = "timelineFilter")]
		public TimelineFilter TimelineFilter { get; set; }

		/// <summary>
		/// Default entity schema column name used as master column.
		/// </summary>
		[DataMember(Name = "defaultMasterEntityColumnName")]
		public string DefaultMasterEntityColumnName { get; set; }

		/// <summary>
		/// Entity schema icon in sidebar.
		/// </summary>
		[DataMember(Name = "iconId")]
		public string IconId { get; set; }
	}

	#endregion

	#region Class: TimelineFilter

	/// <summary>
	/// Timeline DTO filter.
	/// </summary>
	[DataContract]
	public class TimelineFilter
	{
		/// <summary>
		/// Filter column.
		/// </summary>
		[DataMember(Name = "columnName")]
		public string ColumnName { get; set; }

		/// <summary>
		/// Filter value.
		/// </summary>
		[DataMember(Name = "columnValue")]
		public Guid ColumnValue { get; set; }

		/// <summary>
		/// Filter type.
		/// </summary>
		[DataMember(Name = "comparisonType")]
		public ComparisonType ComparisonType { get; set; }
	}

	#endregion
}
