namespace Norlelia.Core
{

	#region Class: EntitySchemaManagerUIdValuesProvider

	/// <summary>
	/// Provides the values of the properties that hold the UId of an entity schema (the reference
	/// schema of a column or a parameter): the schemas of the entity schema manager, shown by name.
	/// </summary>
	public class EntitySchemaManagerUIdValuesProvider : DesignModeManagerUIdValuesProvider
	{
		#region Properties: Public

		public override string DataGetMethod {
			get {
				return "GetSchemaManagerDataProviderValues";
			}
		}

		#endregion

		#region Methods: Protected

		protected override IManager GetValuesManager(UserConnection userConnection, object sourceObject) {
			return userConnection.GetSchemaManager("EntitySchemaManager");
		}

		#endregion
	}

	#endregion
}
