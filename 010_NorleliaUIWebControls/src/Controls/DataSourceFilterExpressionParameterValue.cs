namespace Norlelia.UI.WebControls.Controls
{
	#region Class: DataSourceFilterExpressionParameterValue

	/// <summary>
	/// A parameter of a parameter expression of a data source filter: the value and the text
	/// the user sees for it.
	/// </summary>
	public class DataSourceFilterExpressionParameterValue
	{
		#region Constructors: Public

		public DataSourceFilterExpressionParameterValue() : this(string.Empty, null) {
		}

		public DataSourceFilterExpressionParameterValue(string displayValue, object value) {
			DisplayValue = displayValue;
			Value = value;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the text the user sees for the value.
		/// </summary>
		public string DisplayValue { get; set; }

		/// <summary>
		/// Gets or sets the value.
		/// </summary>
		public object Value { get; set; }

		#endregion
	}

	#endregion
}
