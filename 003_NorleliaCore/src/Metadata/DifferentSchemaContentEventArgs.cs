namespace Norlelia.Core.Metadata
{
	using System;
	using Norlelia.Core.DesignMode;

	/// <summary>
	/// Reports that the content held in a schema's metadata differs from its stored content item.
	/// </summary>
	internal class DifferentSchemaContentEventArgs : EventArgs
	{
		#region Constructors: Public

		public DifferentSchemaContentEventArgs(SchemaMetadataConfig metadataConfig, SchemaContentType contentType,
				string metadataContent, string storedContent) {
			SchemaId = metadataConfig.SchemaId;
			SchemaName = metadataConfig.SchemaName;
			SchemaManagerName = metadataConfig.SchemaManagerName;
			ContentType = contentType;
			MetadataContent = metadataContent;
			StoredContent = storedContent;
		}

		#endregion

		#region Properties: Public

		public Guid SchemaId { get; private set; }

		public string SchemaName { get; private set; }

		public string SchemaManagerName { get; private set; }

		public SchemaContentType ContentType { get; private set; }

		/// <summary>
		/// Content found in the metadata.
		/// </summary>
		public string MetadataContent { get; private set; }

		/// <summary>
		/// Content of the stored content item (null when there is no stored item).
		/// </summary>
		public string StoredContent { get; private set; }

		#endregion
	}
}
