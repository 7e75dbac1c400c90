namespace Norlelia.Core.Entities
{

	#region Class: EntitySchemaPrimaryColumnProvider

	/// <summary>
	/// Provides the values of the primary column of an entity schema: its Guid columns that are not virtual. The entity schema designer passes the schema and the column
	/// filter (FilteredTypes, IncludeVirtual) in the extra parameters.
	/// </summary>
	public class EntitySchemaPrimaryColumnProvider : WebServiceDesignModeValuesProvider
	{

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetEntitySchemaPrimaryColumnProviderValues";
			}
		}

		#endregion

	}

	#endregion

}
