/*
 * Builds metadata processors for the two schema manager kinds. Each call returns a new instance
 * that gets the content manager and data saver passed to the constructor. Null dependencies are
 * rejected up front, so a processor built here never receives a missing one.
 */
namespace Norlelia.Core.Metadata
{
	using Norlelia.Common;

	internal class SchemaMetadataProcessorFactory : ISchemaMetadataProcessorFactory
	{
		#region Fields: Private

		private readonly IMetadataContentManager _contentManager;
		private readonly ISchemaDataSaver _configSaver;

		#endregion

		#region Constructors: Public

		public SchemaMetadataProcessorFactory(IMetadataContentManager contentManager,
				ISchemaDataSaver configSaver) {
			ValidateUtilities.CheckArgumentNull(contentManager, "contentManager");
			ValidateUtilities.CheckArgumentNull(configSaver, "configSaver");
			_contentManager = contentManager;
			_configSaver = configSaver;
		}

		#endregion

		#region Methods: Public

		public ISchemaMetadataProcessor GetClientUnitSchemaMetadataProcessor() {
			return new ClientUnitSchemaMetadataProcessor(_contentManager, _configSaver);
		}

		public ISchemaMetadataProcessor GetSourceCodeSchemaMetadataProcessor() {
			return new SourceCodeSchemaMetadataProcessor(_contentManager, _configSaver);
		}

		#endregion
	}
}
