namespace Norlelia.Core
{

	#region Class: DesignModeSchemaManagerExceptedUIdValuesProvider

	/// <summary>
	/// Provides the identifiers of the schemas of a schema manager, except the schema being designed.
	/// </summary>
	public abstract class DesignModeSchemaManagerExceptedUIdValuesProvider : DesignModeManagerExceptedUIdValuesProvider
	{

		#region Properties: Public

		public override string DataGetMethod {
			get {
				return "GetSchemaManagerDataProviderValues";
			}
		}

		#endregion

	}

	#endregion

}
