namespace Norlelia.UI.WebControls.ResourceHandlers {
	using System.Text;
	using Common;
	using Core;
	using Core.Entities;

	/// <summary>
	/// Handler to process requests for the resource Entity scheme.
	/// </summary>
	internal class EntitySchemaResource : UserLevelResource {

			#region Fields: Private

			private readonly string _entitySchemaName;

		#endregion

		/// <summary>
		/// Initializes new instance of the <see cref="EntitySchemaResource"/> class.
		/// </summary>
		/// <param name="userConnection">The user connection.</param>
		/// <param name="entitySchemaName">Entity schema name.</param>
		public EntitySchemaResource(UserConnection userConnection, string entitySchemaName)
			: base(userConnection) {
			// The extension after the last dot is dropped, so "Account.js" is looked up as
			// "Account".
			_entitySchemaName = StringUtilities.LeftOfRightmostOf(entitySchemaName, '.');
		}

		/// <summary>
		/// <see cref="Resource.IsCacheable"/>
		/// </summary>
		public override bool IsCacheable {
			get { return true; }
		}

		/// <summary>
		/// <see cref="Resource.Fetch"/>
		/// </summary>
		public override byte[] Fetch() {
			EntitySchemaManager entitySchemaManager = UserConnection.EntitySchemaManager;
			EntitySchema entitySchema = entitySchemaManager.GetInstanceByName(_entitySchemaName);
			// The response is the decorated client source of the schema, not the raw schema.
			string schemaDefinitionSource = CoreClientUnitSchemaDecorator.DecorateSource(UserConnection, entitySchema);
			return Encoding.UTF8.GetBytes(schemaDefinitionSource);
		}

		/// <summary>
		/// <see cref="Resource.GetResourceUniqueIdentity"/>
		/// </summary>
		public override string GetResourceUniqueIdentity() {
			// The prefix keeps entity schema identities apart from client unit schema identities.
			return "workspace-entityschema:" + _entitySchemaName;
		}
	}
}
