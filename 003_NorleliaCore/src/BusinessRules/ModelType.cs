namespace Norlelia.Core.BusinessRules
{

	/// <summary>
	/// Names of the model types that a business rules scope may carry.
	/// </summary>
	public static class ModelType
	{

		#region Constants: Public

		/// <summary>
		/// Model whose data source is the page parameters.
		/// </summary>
		public const string PageParametersDataSource = "PageParametersDataSource";

		#endregion

	}
}
