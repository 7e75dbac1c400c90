namespace Norlelia.Core.Entities
{

	#region Class: EntitySchemaOneToOneParentAssociationColumnProvider

	/// <summary>
	/// Provides the values of the column that joins an entity schema to its parent schema's table in one-to-one DB inheritance: its Guid columns that are not virtual. The entity schema designer passes the schema and the column
	/// filter (FilteredTypes, IncludeVirtual) in the extra parameters.
	/// </summary>
	public class EntitySchemaOneToOneParentAssociationColumnProvider : WebServiceDesignModeValuesProvider
	{

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetEntitySchemaOneToOneParentAssociationColumnProviderValues";
			}
		}

		#endregion

	}

	#endregion

}
