/*
 * Serves a client unit schema from a workspace as UTF-8 text, either its CSS or its script source,
 * chosen by the extension of the requested name. Script source comes from the include-dependencies
 * manager when both the schema item and the application enable it. That manager runs under the
 * application's system user connection and uses the current culture. Otherwise the schema is
 * passed through a ClientUnitSchemaDecorator, which is created once per instance on first use.
 * Caching is switched off while file design mode is enabled.
 */
namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System.Text;
	using Core;
	using Core.Configuration;
	using Core.DB;
	using Common;

	/// <summary>
	/// Handler to process requests for the resource ClientUnitSchemaManager.
	/// </summary>
	internal class WorkspaceSchemaResource : WorkspaceLevelResource {

		/// <summary>
		/// Initializes new instance of the <see cref="WorkspaceSchemaResource"/> class.
		/// </summary>
		/// <param name="workspace">Workspace for work with client unit schemes.</param>
		/// <param name="clientUnitSchemaName">ClientUnit scheme name with extension.</param>
		public WorkspaceSchemaResource(SysWorkspace workspace, string clientUnitSchemaName)
			: base(workspace) {
			// The requested name is split at its last dot into schema name and extension, which
			// the cache identity joins back together.
			_schemaName = StringUtilities.LeftOfRightmostOf(clientUnitSchemaName, '.');
			_resourceExtension = StringUtilities.RightOfRightmostOf(clientUnitSchemaName, '.');
		}

		#region Fields: Private

		private readonly string _schemaName;
		private readonly string _resourceExtension;
		private ClientUnitSchemaDecorator _clientUnitSchemaDecorator;

		#endregion

			#region Properties: Private

			/// <summary>
			/// Created on first use through the virtual GetDecorator and kept for later calls on
			/// this instance.
			/// </summary>
			private ClientUnitSchemaDecorator ClientUnitSchemaDecorator {
				get {
					if (_clientUnitSchemaDecorator == null) {
						_clientUnitSchemaDecorator = GetDecorator();
					}
					return _clientUnitSchemaDecorator;
				}
			}

			#endregion

		/// <summary>
		/// <see cref="Resource.IsCacheable"/>
		/// </summary>
		public override bool IsCacheable {
			get {
				return !Workspace.AppConnection.GetIsFileDesignModeEnabled();
			}
		}

		#region Methods: Internal
			internal virtual ClientUnitSchemaDecorator GetDecorator() {
				return new ClientUnitSchemaDecorator(Workspace.AppConnection);
			}

			/// <summary>
			/// Being virtual, this can be overridden; the manager is built for the application's
			/// system user connection, not for the requesting user.
			/// </summary>
			internal virtual IIncludeDependencySourcesManager GetDependencySourcesManager(AppConnection appConnection) {
				UserConnection userConnection = appConnection.SystemUserConnection;
				ICombinedSourceSchemaProvider combinedSourceSchemaProvider =
					CombinedSourceSchemaProviderFactory.CreateInstance();
				IIncludeDependencySourcesManager dependencySourcesManager =
					IncludeDependencySourcesManager.Instance(userConnection, combinedSourceSchemaProvider);
				return dependencySourcesManager;
			}
		#endregion

		/// <summary>
		/// <see cref="Resource.Fetch"/>
		/// </summary>
		public override byte[] Fetch() {
			SchemaManagerProvider schemaManagerProvider = Workspace.SchemaManagerProvider;
			ClientUnitSchemaManager schemaManager = schemaManagerProvider.GetManager<ClientUnitSchemaManager>();
			string schemaDefinitionSource;
			// Only the exact lowercase extension "css" selects the stylesheet; any other value,
			// including "CSS" or "js", returns script source.
			if (_resourceExtension == "css") {
				ClientUnitSchema schema = schemaManager.GetInstanceByName(_schemaName);
				schemaDefinitionSource = schema.Css;
			} else {
				ISchemaManagerItem<ClientUnitSchema> schemaItem = schemaManager.GetItemByName(_schemaName);
				AppConnection appConnection = Workspace.AppConnection;
				// Both switches must be on for the combined source, and the culture name makes the
				// returned body specific to the current culture.
				if (schemaItem.IncludeDependenciesSource && appConnection.UseIncludeDependenciesSource) {
					IIncludeDependencySourcesManager dependencySourcesManager = GetDependencySourcesManager(appConnection);
					string cultureName = GeneralResourceStorage.CurrentCulture.Name;
					schemaDefinitionSource = dependencySourcesManager.GetSchemaBody(schemaItem.UId, cultureName);
				} else {
					ClientUnitSchema schema = schemaManager.GetInstanceByName(_schemaName);
					schemaDefinitionSource = ClientUnitSchemaDecorator.DecorateSource(schema);
				}
			}
			return Encoding.UTF8.GetBytes(schemaDefinitionSource);
		}

		/// <summary>
		/// <see cref="Resource.GetResourceUniqueIdentity"/>
		/// </summary>
		public override string GetResourceUniqueIdentity() {
			return "workspace-schema:" + _schemaName + "." + _resourceExtension;
		}
	}
}
