namespace Norlelia.Core.Packages
{
	using System;

	#region Class: PackageSchemaDataColumnDescriptor

	/// <summary>
	/// Describes a column of the data of a package schema.
	/// </summary>
	[Serializable]
	public class PackageSchemaDataColumnDescriptor
	{

		#region Constructors: Public

		public PackageSchemaDataColumnDescriptor() {
		}

		public PackageSchemaDataColumnDescriptor(Guid columnUId, bool isKey) {
			ColumnUId = columnUId;
			IsKey = isKey;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Identifier of the entity schema column.
		/// </summary>
		public Guid ColumnUId { get; set; }

		/// <summary>
		/// Name of the entity schema column.
		/// </summary>
		public string ColumnName { get; set; }

		/// <summary>
		/// Whether the column is a key to find the existing row on install.
		/// </summary>
		public bool IsKey { get; set; }

		/// <summary>
		/// Whether the column value is written over the existing one on install.
		/// </summary>
		public bool IsForceUpdate { get; set; }

		#endregion

	}

	#endregion
}
