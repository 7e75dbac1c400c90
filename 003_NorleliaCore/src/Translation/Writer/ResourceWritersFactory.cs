/*
 * Creates a writer for each resource kind on the first request and keeps it in a dictionary,
 * handing out the same instance afterwards. Repeated configuration writes therefore collect their
 * changed schema names in one writer, and one Actualize reloads them together. Both writers share
 * this factory's connection and query executor.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Core.SchemaResource;
using System;
using System.Collections.Generic;

namespace Norlelia.Core.Translation.Writer {

	#region Class: ResourceWritersFactory
	/// <summary>
	/// Creates the writer of each resource kind once and keeps it, so that the writer can actualize what it wrote.
	/// </summary>
	internal class ResourceWritersFactory : IResourceWritersFactory {

		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly IQueryExecutor _queryExecutor;
		private readonly IConfigurationKeyParser _configurationKeyParser;
		private readonly IDataKeyParser _dataKeyParser;
		/// <summary>
		/// Filled lazily by GetResourceWriter; entries are never removed.
		/// </summary>
		private readonly Dictionary<ResourceKind, IResourceWriter> _writers =
			new Dictionary<ResourceKind, IResourceWriter>();

		#endregion

		#region Constructors: Internal

		internal ResourceWritersFactory(UserConnection userConnection, IQueryExecutor queryExecutor,
				IConfigurationKeyParser configurationKeyParser, IDataKeyParser dataKeyParser) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			ValidateUtilities.CheckArgumentNull(configurationKeyParser, "configurationKeyParser");
			ValidateUtilities.CheckArgumentNull(dataKeyParser, "dataKeyParser");
			_userConnection = userConnection;
			_queryExecutor = queryExecutor;
			_configurationKeyParser = configurationKeyParser;
			_dataKeyParser = dataKeyParser;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Any kind other than Configuration or Data throws NotSupportedException carrying the
		/// kind's name.
		/// </summary>
		private IResourceWriter CreateResourceWriter(ResourceKind resourceKind) {
			switch (resourceKind) {
				case ResourceKind.Configuration:
					return new ConfigurationResourceWriter(_userConnection, _queryExecutor, _configurationKeyParser,
						CreateSchemaResourceInvalidator());
				case ResourceKind.Data:
					return new DataResourceWriter(_userConnection, _queryExecutor, _dataKeyParser);
				default:
					throw new NotSupportedException(resourceKind.ToString());
			}
		}

		/// <summary>
		/// Built anew for each configuration writer from the connection's workspace resource
		/// storage, its schema manager provider and its application connection.
		/// </summary>
		private ISchemaResourceInvalidator CreateSchemaResourceInvalidator() {
			AppConnection appConnection = _userConnection.AppConnection;
			return new ConfigurationResourceInvalidator(_userConnection.Workspace.ResourceStorage,
				new ClientUnitUtilities(appConnection), _userConnection.Workspace.SchemaManagerProvider, appConnection);
		}

		#endregion

		#region Methods: Public

		public IResourceWriter GetResourceWriter(ResourceKind resourceKind) {
			IResourceWriter writer;
			if (!_writers.TryGetValue(resourceKind, out writer)) {
				writer = CreateResourceWriter(resourceKind);
				// Stored only after creation succeeds, so a kind that throws is not cached and
				// throws again on each request.
				_writers.Add(resourceKind, writer);
			}
			return writer;
		}

		#endregion

	}
	#endregion

}
