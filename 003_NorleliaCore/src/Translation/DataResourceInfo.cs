using System;
using Norlelia.Common;

namespace Norlelia.Core.Translation {

	#region Class: DataResourceInfo

	/// <summary>
	/// Предоставляет информацию о ресурсе, хранимом в базе данных.
	/// </summary>
	internal class DataResourceInfo : IDataResourceInfo {

		#region Constructors: public
		
		/// <summary>
		/// Creates an instance of the <see cref="DataResourceInfo" /> class.
		/// </summary>
		/// <param name="schemaName">Schema name containing data resource.</param>
		/// <param name="columnName">Name of a column containing a resource in the table.</param>
		/// <param name="key">Resource identifier.</param>
		public DataResourceInfo(string schemaName, string columnName, Guid key) {
			// Both names must be non-empty and the key must not be an empty Guid, so an instance
			// always identifies one concrete resource cell.
			ValidateUtilities.CheckArgumentNullOrEmpty(schemaName, "schemaName");
			ValidateUtilities.CheckArgumentNullOrEmpty(columnName, "columnName");
			ValidateUtilities.CheckArgumentEmpty(key, "key");
			// Values are set only here and cannot change afterwards.
			SchemaName = schemaName;
			ColumnName = columnName;
			Key = key;
		}
		
		#endregion
		
		#region Properties: public
		
		/// <summary>
		/// Gets the name of the schema containing the data resource column.
		/// </summary>
		public string SchemaName {
			get;
			private set;
		}
		/// <summary>
		/// Gets the name of the table's column containing a resource.
		/// </summary>
		public string ColumnName { get; private set; }
		
		/// <summary>
		/// Gets the value by which the resource should be indentified in the table.
		/// </summary>
		public Guid Key { get; private set; }
		
		#endregion
	}

	#endregion
}
