namespace Norlelia.Core.Entities
{

	#region Class: EntitySchemaPrimaryImageColumnProvider

	/// <summary>
	/// Provides the values of the primary image column of an entity schema: its image and binary columns that are not virtual. The entity schema designer passes the schema and the column
	/// filter (FilteredTypes, IncludeVirtual) in the extra parameters.
	/// </summary>
	public class EntitySchemaPrimaryImageColumnProvider : WebServiceDesignModeValuesProvider
	{

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetEntitySchemaPrimaryImageColumnProviderValues";
			}
		}

		#endregion

	}

	#endregion

}
