namespace Norlelia.Core.Entities
{

	#region Class: EntitySchemaIndexColumnsProvider

	/// <summary>
	/// Provides the values of the columns of an entity schema index: the schema's columns that are not virtual. The entity schema designer passes the schema and the column
	/// filter (FilteredTypes, IncludeVirtual) in the extra parameters.
	/// </summary>
	public class EntitySchemaIndexColumnsProvider : WebServiceDesignModeValuesProvider
	{

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetEntitySchemaIndexColumnsProviderValues";
			}
		}

		#endregion

	}

	#endregion

}
