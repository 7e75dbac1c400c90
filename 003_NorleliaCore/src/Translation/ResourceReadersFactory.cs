/*
 * Supplies the readers that the resolver iterates. The constructor stores the shared dependencies,
 * and each call to GetResourceReaders builds fresh reader instances from them. The configuration
 * reader uses the key resolver, autovalue detector and hierarchy reader, while the data reader
 * uses the user connection, query executor and key resolver.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Core.ResourceProviders;
using Norlelia.Core.Translation.Autovalue;
using Norlelia.Core.Translation.Reader;
using System.Collections.Generic;

namespace Norlelia.Core.Translation {

	#region Class: ResourceReadersFactory
	internal class ResourceReadersFactory : IResourceReadersFactory {

		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly IKeyResolver _keyResolver;
		private readonly IQueryExecutor _queryExecutor;
		private readonly IAutovalueDetector _autovalueDetector;
		private readonly IHierarchySchemaResourceReader _hierarchySchemaResourceReader;

		#endregion

		#region Constructors: Internal

		internal ResourceReadersFactory(UserConnection userConnection, IQueryExecutor queryExecutor,
				IKeyResolver keyResolver, IAutovalueDetector autovalueDetector,
				IHierarchySchemaResourceReader hierarchySchemaResourceReader) {
			ValidateUtilities.CheckArgumentNull(userConnection, "userConnection");
			ValidateUtilities.CheckArgumentNull(queryExecutor, "queryExecutor");
			ValidateUtilities.CheckArgumentNull(keyResolver, "keyResolver");
			ValidateUtilities.CheckArgumentNull(autovalueDetector, "autovalueDetector");
			ValidateUtilities.CheckArgumentNull(hierarchySchemaResourceReader, "hierarchySchemaResourceReader");
			_userConnection = userConnection;
			_queryExecutor = queryExecutor;
			_keyResolver = keyResolver;
			_autovalueDetector = autovalueDetector;
			_hierarchySchemaResourceReader = hierarchySchemaResourceReader;
		}

		#endregion

		#region Methods: Private

		private ConfigurationResourceReader CreateConfigurationResourceProvider() {
			return new ConfigurationResourceReader(_keyResolver, _autovalueDetector, _hierarchySchemaResourceReader);
		}

		private DataResourceReader CreateDataResourceProvider() {
			return new DataResourceReader(_userConnection, _queryExecutor, _keyResolver);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns a new list on every call, with the configuration reader first and the data
		/// reader second, so ResourceReaderResolver reports configuration resources before data
		/// resources.
		/// </summary>
		public IEnumerable<IResourceReader> GetResourceReaders() {
			var resourceProviders = new List<IResourceReader>();
			resourceProviders.Add(CreateConfigurationResourceProvider());
			resourceProviders.Add(CreateDataResourceProvider());
			return resourceProviders;
		}

		#endregion

	}
	#endregion

}
