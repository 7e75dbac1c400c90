/*
 * Runs one operation for each metadata config of a workspace. Each config goes to the processor
 * that its schema manager name selects, together with that schema's content configs.
 * GetContentIsNotDifferent uses this to verify content. ExtractContent runs extraction inside one
 * database transaction: it commits only when no processed config fails and rolls back otherwise.
 * An exception during extraction raises ProcessBreak with its message, rolls back and is rethrown.
 */
namespace Norlelia.Core.Metadata {
	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core.DB;
	using Norlelia.Core.DesignMode;

	internal class SchemaMetadataUtilities
	{
		private readonly ISchemaDataProvider _configProvider;
		private readonly ISchemaMetadataProcessorBuilder _processorBuilder;
		/// <summary>
		/// A single shared empty list returned for every schema without content configs, so callers
		/// get a non-null list without a new allocation for each schema.
		/// </summary>
		private readonly List<SchemaContentConfig> _emptyContentConfigList;

		public SchemaMetadataUtilities(ISchemaDataProvider configProvider,
				ISchemaMetadataProcessorBuilder processorBuilder) {
			ValidateUtilities.CheckArgumentNull(configProvider, "configProvider");
			ValidateUtilities.CheckArgumentNull(processorBuilder, "processorBuilder");
			_configProvider = configProvider;
			_processorBuilder = processorBuilder;
			_emptyContentConfigList = new List<SchemaContentConfig>();
		}

		/// <summary>
		/// Raised only from ExtractContent, with the exception message, before the transaction is
		/// rolled back and the exception rethrown.
		/// </summary>
		public event EventHandler<string> ProcessBreak;

		private void OnProcessBreak(string exceptionMessage) {
			var handler = ProcessBreak;
			handler?.Invoke(this, exceptionMessage);
		}

		private IList<SchemaContentConfig> GetContentConfigs(Guid schemaId,
				IDictionary<Guid, IList<SchemaContentConfig>> schemaContentConfigs) {
			// A null dictionary and a missing schema id both yield the shared empty list, never
			// null.
			if (schemaContentConfigs != null && schemaContentConfigs.ContainsKey(schemaId)) {
				return schemaContentConfigs[schemaId];
			} else {
				return _emptyContentConfigList;
			}
		}

		private bool ProcessMetadata(Guid workspaceId,
				Func<ISchemaMetadataProcessor, SchemaMetadataConfig, IList<SchemaContentConfig>, bool> execute) {
			IEnumerable<SchemaMetadataConfig> metadataConfigs = _configProvider.GetMetadataConfigs(workspaceId);
			// With no metadata configs there is nothing to verify or extract, so the call counts
			// as a success.
			if (metadataConfigs.IsNullOrEmpty()) {
				return true;
			}
			bool result = true;
			IDictionary<Guid, IList<SchemaContentConfig>> schemaContentConfigs = _configProvider.GetContentConfigs(
				workspaceId);
			foreach (SchemaMetadataConfig metadataConfig in metadataConfigs) {
				string schemaManagerName = metadataConfig.SchemaManagerName;
				ISchemaMetadataProcessor metadataProcessor = _processorBuilder.GetSchemaMetadataProcessor(
					schemaManagerName);
				// Configs whose manager name yields no processor from the builder are skipped and
				// do not affect the result.
				if (metadataProcessor != null) {
					Guid schemaId = metadataConfig.SchemaId;
					IList<SchemaContentConfig> schemaContentConfigItems = GetContentConfigs(schemaId,
						schemaContentConfigs);
					// A failure does not stop the loop, so every remaining config is still
					// processed. For example, three configs returning true, false and true give an
					// overall result of false.
					if (!execute(metadataProcessor, metadataConfig, schemaContentConfigItems)) {
						result = false;
					}
				}
			}
			return result;
		}

		#region Methods: Public

		public bool GetContentIsNotDifferent(Guid workspaceId) {
			ValidateUtilities.CheckArgumentEmpty(workspaceId, "workspaceId");
			return ProcessMetadata(workspaceId,
				(metadataProcessor, metadataConfig, schemaContentConfigs) => {
					return metadataProcessor.VerifyMetadataContent(metadataConfig, schemaContentConfigs);
				}
			);
		}

		public bool ExtractContent(UserConnection userConnection, Guid workspaceId) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentEmpty(workspaceId, "workspaceId");
			// The executor is disposed when the block exits; commit or rollback is issued inside
			// the block, before disposal.
			using (DBExecutor dbExecutor = userConnection.EnsureDBConnection()) {
				dbExecutor.StartTransaction();
				try {
					bool isMetadataProcessed = ProcessMetadata(workspaceId,
						(schemaMetadataProcessor, metadataConfig, schemaContentConfigs) => {
							return schemaMetadataProcessor.ExtractMetadataContent(metadataConfig,
								schemaContentConfigs);
						}
					);
					// All extractions share this one transaction, so a single false from any
					// processor discards the changes of all of them.
					if (isMetadataProcessed) {
						dbExecutor.CommitTransaction();
					} else {
						dbExecutor.RollbackTransaction();
					}
					return isMetadataProcessed;
				} catch (Exception exception) {
					OnProcessBreak(exception.Message);
					dbExecutor.RollbackTransaction();
					// A bare throw rethrows the original exception with its stack trace after the
					// rollback.
					throw;
				}
			}
		}

		#endregion
	}
}
