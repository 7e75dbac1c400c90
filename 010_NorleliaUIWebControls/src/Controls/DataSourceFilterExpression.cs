namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;

	#endregion

	#region Class: DataSourceFilterExpression

	/// <summary>
	/// An expression of a data source filter: a column, parameters, a macro, a function, an
	/// aggregation or an exists sub-query.
	/// </summary>
	public class DataSourceFilterExpression
	{
		#region Fields: Private

		private DataSourceFilterExpressionParametersCollection _parameters;
		private Dictionary<string, object> _functionParameters;

		#endregion

		#region Constructors: Public

		public DataSourceFilterExpression() : this(DataSourceFilterExpressionType.None) {
		}

		public DataSourceFilterExpression(DataSourceFilterExpressionType type) {
			Type = type;
			TargetColumnPath = string.Empty;
			Caption = string.Empty;
		}

		public DataSourceFilterExpression(DataSourceFilterExpression source) {
			Type = source.Type;
			TargetColumnPath = source.TargetColumnPath;
			Caption = source.Caption;
			AggregationType = source.AggregationType;
			MacrosType = source.MacrosType;
			DataValueType = source.DataValueType;
			ReferenceSchemaUId = source.ReferenceSchemaUId;
			Function = source.Function;
			if (source._parameters != null) {
				foreach (DataSourceFilterExpressionParameterValue parameter in source._parameters) {
					Parameters.Add(new DataSourceFilterExpressionParameterValue(parameter.DisplayValue, parameter.Value));
				}
			}
			if (source._functionParameters != null) {
				foreach (KeyValuePair<string, object> parameter in source._functionParameters) {
					FunctionParameters.Add(parameter.Key, parameter.Value);
				}
			}
		}

		#endregion

		#region Properties: Public

		public DataSourceFilterExpressionType Type { get; set; }

		/// <summary>
		/// Gets or sets the path of the column of a column, aggregation, function or exists expression.
		/// </summary>
		public string TargetColumnPath { get; set; }

		public string Caption { get; set; }

		public AggregationTypeStrict AggregationType { get; set; }

		public EntitySchemaQueryMacrosType MacrosType { get; set; }

		/// <summary>
		/// Gets or sets the type of the parameter values; null when it follows the column.
		/// </summary>
		public DataValueType DataValueType { get; set; }

		/// <summary>
		/// Gets or sets the schema a lookup expression references.
		/// </summary>
		public Guid ReferenceSchemaUId { get; set; }

		public DataSourceFilterFunction Function { get; set; }

		/// <summary>
		/// Gets the parameters of a parameter expression.
		/// </summary>
		public DataSourceFilterExpressionParametersCollection Parameters {
			get {
				return _parameters ?? (_parameters = new DataSourceFilterExpressionParametersCollection());
			}
		}

		/// <summary>
		/// Gets the parameters of a function expression by name.
		/// </summary>
		public Dictionary<string, object> FunctionParameters {
			get {
				return _functionParameters ?? (_functionParameters = new Dictionary<string, object>());
			}
		}

		#endregion
	}

	#endregion
}
