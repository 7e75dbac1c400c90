namespace Norlelia.Core.Metadata
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core.DesignMode;

	/// <summary>
	/// Moves the content (source code, scripts, styles) of a schema out of its metadata into separate content
	/// items, or verifies that the content in the metadata matches the stored items.
	/// </summary>
	internal abstract class SchemaMetadataProcessor : ISchemaMetadataProcessor
	{
		#region Fields: Private

		private readonly List<SchemaContentConfig> _contentConfigs = new List<SchemaContentConfig>();
		private readonly List<SchemaContentConfig> _newContentConfigs = new List<SchemaContentConfig>();
		private bool _isVerifying;
		private bool _hasDifferences;

		#endregion

		#region Constructors: Protected

		protected SchemaMetadataProcessor(IMetadataContentManager contentManager, ISchemaDataSaver configSaver) {
			ValidateUtilities.CheckArgumentNull(contentManager, "contentManager");
			ValidateUtilities.CheckArgumentNull(configSaver, "configSaver");
			ContentManager = contentManager;
			ConfigSaver = configSaver;
		}

		#endregion

		#region Properties: Protected

		protected IMetadataContentManager ContentManager { get; private set; }

		protected ISchemaDataSaver ConfigSaver { get; private set; }

		/// <summary>
		/// Metadata of the schema being processed.
		/// </summary>
		protected SchemaMetadataConfig MetadataConfig { get; private set; }

		#endregion

		#region Events: Public

		public event EventHandler<DifferentSchemaContentEventArgs> DifferentSchemaContent;

		#endregion

		#region Methods: Private

		private void OnDifferentSchemaContent(SchemaContentType contentType, string metadataContent,
				string storedContent) {
			_hasDifferences = true;
			DifferentSchemaContent?.Invoke(this, new DifferentSchemaContentEventArgs(MetadataConfig, contentType,
				metadataContent, storedContent));
		}

		private string Process(SchemaMetadataConfig metadataConfig, IEnumerable<SchemaContentConfig> contentConfigs,
				bool isVerifying) {
			ValidateUtilities.CheckArgumentNull(metadataConfig, "metadataConfig");
			MetadataConfig = metadataConfig;
			_contentConfigs.Clear();
			_newContentConfigs.Clear();
			if (contentConfigs != null) {
				_contentConfigs.AddRange(contentConfigs.Where(config => config.SchemaId == metadataConfig.SchemaId));
			}
			_isVerifying = isVerifying;
			_hasDifferences = false;
			string metadata = metadataConfig.Metadata;
			if (metadata.IsNullOrEmpty()) {
				return metadata;
			}
			return _contentConfigs.Count == 0
				? ProcessNewMetadataContent(metadata)
				: ProcessExistingMetadataContent(metadata);
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Returns the metadata without the content of the given type.
		/// </summary>
		protected abstract string GetSchemaMetadataWithoutContent(string metadata, SchemaContentType contentType);

		/// <summary>
		/// Processes the metadata of a schema that has no content items yet.
		/// </summary>
		protected abstract string ProcessNewMetadataContent(string metadata);

		/// <summary>
		/// Processes the metadata of a schema that has content items.
		/// </summary>
		protected abstract string ProcessExistingMetadataContent(string metadata);

		/// <summary>
		/// Returns the content item of the given type of the schema; when there is none, a new empty one.
		/// </summary>
		protected SchemaContentConfig ForceGetContentConfig(Guid schemaId, SchemaContentType contentType) {
			SchemaContentConfig config = _contentConfigs.FirstOrDefault(item => item.SchemaId == schemaId &&
				item.ContentType == contentType);
			if (config != null) {
				return config;
			}
			config = new SchemaContentConfig {
				SchemaId = schemaId,
				ContentType = contentType
			};
			_contentConfigs.Add(config);
			_newContentConfigs.Add(config);
			return config;
		}

		/// <summary>
		/// Saves the content as a new content item of the schema. While verifying nothing is saved: content that
		/// has no stored item is reported as a difference.
		/// </summary>
		protected void SaveNewSchemaContent(Guid schemaId, SchemaContentType contentType, string content) {
			if (_isVerifying) {
				OnDifferentSchemaContent(contentType, content, null);
				return;
			}
			ConfigSaver.CreateContent(new SchemaContentConfig {
				SchemaId = schemaId,
				ContentType = contentType,
				Content = content
			});
		}

		/// <summary>
		/// Compares the content of the metadata with the content item and returns the metadata without that
		/// content. A difference is reported through <see cref="DifferentSchemaContent"/>; a new content item is
		/// saved.
		/// </summary>
		protected string GetProcessedMetadata(string content, SchemaContentConfig contentConfig, string metadata) {
			if (_newContentConfigs.Contains(contentConfig)) {
				SaveNewSchemaContent(contentConfig.SchemaId, contentConfig.ContentType, content);
				if (!_isVerifying) {
					contentConfig.Content = content;
					_newContentConfigs.Remove(contentConfig);
				}
			} else if (!ContentManager.GetAreContentsEqual(content, contentConfig.Content ?? string.Empty)) {
				OnDifferentSchemaContent(contentConfig.ContentType, content, contentConfig.Content);
			}
			return GetSchemaMetadataWithoutContent(metadata, contentConfig.ContentType);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Moves the content out of the schema metadata into content items and saves the metadata without it.
		/// Returns false when the content of the metadata differs from a stored content item.
		/// </summary>
		public bool ExtractMetadataContent(SchemaMetadataConfig metadataConfig,
				IEnumerable<SchemaContentConfig> contentConfigs) {
			string metadata = Process(metadataConfig, contentConfigs, false);
			if (_hasDifferences) {
				return false;
			}
			if (!string.Equals(metadata, metadataConfig.Metadata, StringComparison.Ordinal)) {
				metadataConfig.Metadata = metadata;
				ConfigSaver.UpdateMetadata(metadataConfig);
			}
			return true;
		}

		/// <summary>
		/// Returns true when the content of the schema metadata matches its stored content items.
		/// </summary>
		public bool VerifyMetadataContent(SchemaMetadataConfig metadataConfig,
				IEnumerable<SchemaContentConfig> contentConfigs) {
			Process(metadataConfig, contentConfigs, true);
			return !_hasDifferences;
		}

		#endregion
	}
}
