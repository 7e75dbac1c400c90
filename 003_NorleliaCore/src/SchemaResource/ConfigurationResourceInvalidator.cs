/*
 * Clears cached schema resources after schemas change. Invalidate drops the storage entries for
 * the given schema names and then refreshes every schema manager the provider lists. It also
 * regenerates include-dependency sources when the application connection uses them.
 * InvalidateSchemaResources drops the two entries kept for a single schema.
 */
using System.Collections.Generic;
using System.Linq;
using Norlelia.Common;
using IResourceStorage = Norlelia.Common.IResourceStorage;

namespace Norlelia.Core.SchemaResource
{
	internal class ConfigurationResourceInvalidator : ISchemaResourceInvalidator
	{
		#region Fields: Private
		private readonly IResourceStorage _resourceStorage;
		private readonly ICombinedSchemaGenerator _combinedSchemaGenerator;
		private readonly ISchemaManagerProvider _schemaManagerProvider;
		private readonly AppConnection _appConnection;
		#endregion

		#region Constructors: Internal
		internal ConfigurationResourceInvalidator(IResourceStorage resourceStorage,
			ICombinedSchemaGenerator combinedSchemaGenerator, ISchemaManagerProvider schemaManagerProvider,
			AppConnection appConnection) {
			ValidateUtilities.CheckArgumentNull(resourceStorage, "resourceStorage");
			ValidateUtilities.CheckArgumentNull(combinedSchemaGenerator, "combinedSchemaGenerator");
			ValidateUtilities.CheckArgumentNull(schemaManagerProvider, "schemaManagerProvider");
			ValidateUtilities.CheckArgumentNull(appConnection, "appConnection");
			_resourceStorage = resourceStorage;
			_combinedSchemaGenerator = combinedSchemaGenerator;
			_schemaManagerProvider = schemaManagerProvider;
			_appConnection = appConnection;
		}
		#endregion

		#region Methods: Public
		public void Invalidate(IEnumerable<string> schemaNames) {
			ValidateUtilities.CheckArgumentNull(schemaNames, "schemaNames");
			// An empty sequence does nothing: no storage entries are dropped and no managers are
			// refreshed.
			var needActualizeManagers = schemaNames.Any();
			if (needActualizeManagers) {
				schemaNames.ForEach(_resourceStorage.Invalidate);
				_schemaManagerProvider.ManagerNames.ForEach(_schemaManagerProvider.RefreshManager);
				if (_appConnection.UseIncludeDependenciesSource) {
					_combinedSchemaGenerator.RegenerateIncludeDependencySources(false);
				}
			}
		}

		public void InvalidateSchemaResources(Schema schema) {
			ValidateUtilities.CheckArgumentNull(schema, "schema");
			// A schema's resources are keyed both by its UId in "N" form, 32 hex digits with no
			// hyphens, and by its name, so both keys are invalidated. This method does not refresh
			// managers.
			_resourceStorage.Invalidate(schema.UId.ToString("N"));
			_resourceStorage.Invalidate(schema.Name);
		}
		#endregion
	}
}
