/*
 * Describes a schema-data entry in a package. Its storage object type is fixed to SchemaData. It
 * points to a schema descriptor and an install type, and it collects column descriptors in the
 * order they are added.
 */
using System;
using System.Collections.Generic;
using Norlelia.Common;

namespace Norlelia.Core.Packages
{
	/// <summary>
	/// Schema data descriptor.
	/// </summary>
	[Serializable]
	public class PackageSchemaDataDescriptor : Descriptor
	{
		#region Fields: Private

		private readonly IList<PackageSchemaDataColumnDescriptor> _columns =
			new List<PackageSchemaDataColumnDescriptor>();

		#endregion

		#region Constructors: Public

		public PackageSchemaDataDescriptor() { }

		public PackageSchemaDataDescriptor(Guid uid, string name) : base(uid, name) { }

		#endregion

		#region Properties: Public

		public override PackageStorageObjectType Type {
			get { return PackageStorageObjectType.SchemaData; }
		}

		public SchemaDescriptor Schema { get; set; }

		public SysPackageSchemaDataInstallType InstallType { get; set; }

		/// <summary>
		/// Callers get only an enumerable view, so AddColumn is the way to add columns.
		/// </summary>
		public IEnumerable<PackageSchemaDataColumnDescriptor> Columns {
			get { return _columns; }
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Appends without checking for null or duplicate columns.
		/// </summary>
		public void AddColumn(PackageSchemaDataColumnDescriptor dataColumn) {
			_columns.Add(dataColumn);
		}

		#endregion
	}
}
