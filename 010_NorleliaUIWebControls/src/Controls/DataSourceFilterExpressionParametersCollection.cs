namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Collections.Generic;

	#endregion

	#region Class: DataSourceFilterExpressionParametersCollection

	/// <summary>
	/// The parameter values of a filter expression.
	/// </summary>
	public class DataSourceFilterExpressionParametersCollection : List<DataSourceFilterExpressionParameterValue>
	{
	}

	#endregion
}
