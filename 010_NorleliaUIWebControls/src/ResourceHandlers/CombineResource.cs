/*
 * Builds one UTF-8 JSON object that holds descriptors of several schemas, keyed by the requested
 * names. Each name is looked up in the entity, source code and client unit schema managers in that
 * order. The first match is turned into a descriptor by a ClientUnitSchemaDecorator created on
 * first use, and a name with no match yields null. The result is never cached.
 */
namespace Norlelia.UI.WebControls.ResourceHandlers
{
	using System;
	using System.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using System.Text;

	public class CombineResource : UserLevelResource
	{
		private readonly string[] _resourceNames;
		private readonly SourceCodeSchemaManager _sourceCodeSchemaManager;
		private readonly EntitySchemaManager _entitySchemaManager;
		private readonly ClientUnitSchemaManager _clientUnitSchemaManager;
		private ClientUnitSchemaDecorator _clientUnitSchemaDecorator;

		public CombineResource(UserConnection userConnection, string[] resourceNames) : base(userConnection) {
			// An empty array is rejected. The string overload splits on commas, so "A,B" yields
			// two names, while an empty string yields one empty name and passes this check.
			if ((resourceNames == null) || (resourceNames.Length == 0)) {
				throw new ArgumentEmptyException("resourceNames");
			}
			_resourceNames = resourceNames;
			SchemaManagerProvider schemaManagerProvider = UserConnection.Workspace.SchemaManagerProvider;
			_sourceCodeSchemaManager = schemaManagerProvider.GetManager<SourceCodeSchemaManager>();
			_entitySchemaManager = schemaManagerProvider.GetManager<EntitySchemaManager>();
			_clientUnitSchemaManager = schemaManagerProvider.GetManager<ClientUnitSchemaManager>();
		}

		/// <param name="resourceNames">Comma separated resource names.</param>
		public CombineResource(UserConnection userConnection, string resourceNames)
			: this(userConnection, resourceNames == null ? null : resourceNames.Split(',')) {
		}

		private ClientUnitSchemaDecorator ClientUnitSchemaDecorator {
			get {
				return _clientUnitSchemaDecorator ??
					(_clientUnitSchemaDecorator = new ClientUnitSchemaDecorator(UserConnection.AppConnection));
			}
		}

		public override bool IsCacheable {
			get { return false; }
		}

		/// <summary>
		/// Returns the literal JSON null for a missing schema, so the key is still written and the
		/// object stays valid JSON.
		/// </summary>
		private string SchemaDescriptor(Schema schema) {
			if (schema == null) {
				return "null";
			}

			return ClientUnitSchemaDecorator.GenerateJsonDescriptor(schema);


		}

		/// <summary>
		/// The null-coalescing chain stops at the first manager that knows the name, so an entity
		/// schema wins over a source code or client unit schema with the same name.
		/// </summary>
		private Norlelia.Core.Schema FindSchema(string schemaName) {
			Schema schema = (Schema)_entitySchemaManager.FindInstanceByName(schemaName)
				?? (Schema)_sourceCodeSchemaManager.FindInstanceByName(schemaName)
				?? _clientUnitSchemaManager.FindInstanceByName(schemaName);
			return schema;
		}

		#region Methods: Public

		/// <summary>
		/// Names are written between quotes as given, in request order. For example, A and B with
		/// only A found give {"A":&lt;descriptor of A&gt;,"B":null}.
		/// </summary>
		public override byte[] Fetch() {
			string descriptor = "{"
			  + String.Join(",", _resourceNames.Select(resourceName =>
				   "\"" + resourceName + "\":" + SchemaDescriptor(FindSchema(resourceName))))
				+ "}";
			byte[] result = Encoding.UTF8.GetBytes(descriptor);
			return result;
		}

		public override string GetResourceUniqueIdentity() {
			throw new NotImplementedException();
		}
		#endregion
	}
}
