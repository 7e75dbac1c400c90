namespace Norlelia.Core.Entities
{

	#region Class: EntitySchemaPrimaryDisplayColumnProvider

	/// <summary>
	/// Provides the values of the primary display column of an entity schema: its text columns that are not virtual. The entity schema designer passes the schema and the column
	/// filter (FilteredTypes, IncludeVirtual) in the extra parameters.
	/// </summary>
	public class EntitySchemaPrimaryDisplayColumnProvider : WebServiceDesignModeValuesProvider
	{

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetEntitySchemaPrimaryDisplayColumnProviderValues";
			}
		}

		#endregion

	}

	#endregion

}
