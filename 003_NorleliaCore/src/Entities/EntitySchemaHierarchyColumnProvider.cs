namespace Norlelia.Core.Entities
{

	#region Class: EntitySchemaHierarchyColumnProvider

	/// <summary>
	/// Provides the values of the hierarchy (parent record) column of an entity schema: its lookup columns that are not virtual. The entity schema designer passes the schema and the column
	/// filter (FilteredTypes, IncludeVirtual) in the extra parameters.
	/// </summary>
	public class EntitySchemaHierarchyColumnProvider : WebServiceDesignModeValuesProvider
	{

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetEntitySchemaHierarchyColumnProviderValues";
			}
		}

		#endregion

	}

	#endregion

}
