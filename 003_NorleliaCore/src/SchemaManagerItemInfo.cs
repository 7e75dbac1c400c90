using System;
using Norlelia.Common;
using Norlelia.Core.Process;

namespace Norlelia.Core
{
	/// <summary>
	/// Information about schema manager item.
	/// </summary>
	public class SchemaManagerItemInfo
	{
		/// <summary>
		/// Unique identifier of source schema in database.
		/// </summary>
		public Guid SchemaId { get; set; }

		/// <summary>
		/// Unique identifier of new parent schema in database if cloning is occurring.
		/// </summary>
		public Guid NewParentSchemaId { get; set; }

		/// <summary>
		/// Unique identifier of old parent schema in database if cloning is occurring.
		/// </summary>
		public Guid OldParentSchemaId { get; set; }

		/// <summary>
		/// Unique identifier of new package in database if cloning is occurring.
		/// </summary>
		public Guid NewPackageId { get; set; }

		/// <summary>
		/// Unique identifier of old package in database if cloning is occurring.
		/// </summary>
		public Guid OldPackageId { get; set; }

		/// <summary>
		/// New name of schema if cloning is occurring.
		/// </summary>
		public string NewName { get; set; }

		/// <summary>
		/// Old name of schema if cloning is occurring.
		/// </summary>
		public string OldName { get; set; }
	}
}
