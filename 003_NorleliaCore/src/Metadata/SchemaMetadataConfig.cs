namespace Norlelia.Core.Metadata
{
	using System;

	/// <summary>
	/// Metadata of a schema as it is stored.
	/// </summary>
	internal class SchemaMetadataConfig
	{
		#region Properties: Public

		public Guid SchemaId { get; set; }

		public string SchemaName { get; set; }

		public string SchemaManagerName { get; set; }

		public string Metadata { get; set; }

		#endregion
	}
}
