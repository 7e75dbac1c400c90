namespace Norlelia.Core.Process
{
	#region Class: ProcessConvertorUtilities

	/// <summary>
	/// Utility methods for process data source filters.
	/// </summary>
	public static class ProcessConvertorUtilities
	{
		
		#region Constants: Public
		/// <summary>
		/// Datacontract class "FilterGroup" format.
		/// </summary>
		public const string DataContractFilterGroupClassName = "\"className\":\"Norlelia.FilterGroup\"";

		/// <summary>
		/// Start of a saved filter that stands for "the activity is in a final status".
		/// </summary>
		public const string FinalActivityStatusFilterMarker = "FinalActivityStatusFilter";
		#endregion
		
		#region Methods : Public
		/// <summary>
		/// True only when the text contains the exact FilterGroup class name marker, including its
		/// quotes; null or empty input returns false.
		/// </summary>
		public static bool GetIsDataContractFilter(string dataSourceFilters) {
			return !Common.StringUtilities.IsNullOrEmpty(dataSourceFilters) 
				&& dataSourceFilters.Contains(DataContractFilterGroupClassName);
		}
		#endregion
	}
	#endregion
}
