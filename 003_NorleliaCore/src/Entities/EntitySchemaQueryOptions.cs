namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaQueryOptions

	/// <summary>
	/// Options of one read of an <see cref="EntitySchemaQuery"/>: the page of rows and the levels of a
	/// hierarchy to read.
	/// </summary>
	public class EntitySchemaQueryOptions
	{

		#region Properties: Public

		/// <summary>
		/// Number of rows of the page; 0 reads all rows.
		/// </summary>
		public int PageableRowCount { get; set; }

		/// <summary>
		/// Number of rows to skip before the page.
		/// </summary>
		public int RowsOffset { get; set; }

		public PageableSelectDirection PageableDirection { get; set; }

		/// <summary>
		/// Column values of the last row of the previous page, by query column name.
		/// </summary>
		public IDictionary<string, object> PageableConditionValues { get; set; }

		/// <summary>
		/// Number of hierarchy levels to read below <see cref="HierarchicalColumnValue"/>.
		/// </summary>
		public int HierarchicalMaxDepth { get; set; }

		public string HierarchicalColumnName { get; set; }

		public Guid HierarchicalColumnValue { get; set; }

		#endregion

	}

	#endregion

}
