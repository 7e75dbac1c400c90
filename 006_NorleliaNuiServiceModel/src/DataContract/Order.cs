/*
 * Describes one query expression as a single flat class whose fields cover column paths,
 * parameters, functions, macros, aggregation, subquery filters and arithmetic, with ExpressionType
 * carrying the kind. ColumnExpression adds nothing to it.
 */
namespace Norlelia.Nui.ServiceModel.DataContract
{
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;

	public class BaseExpression
	{
		/// <summary>
		/// Public integer codes named for primary-column macros; nothing in this class reads them.
		/// </summary>
		public const int PrimaryColumnMacrosType = 34;
		public const int PrimaryDisplayColumnMacrosType = 35;
		public const int PrimaryImageColumnMacrosType = 36;

		public EntitySchemaQueryExpressionType ExpressionType { get; set; }
		public bool IsBlock { get; set; }
		public string ColumnPath { get; set; }
		public Parameter Parameter { get; set; }
		public FunctionType FunctionType { get; set; }
		public EntitySchemaQueryMacrosType MacrosType { get; set; }

		/// <summary>
		/// FunctionArgument, FunctionArguments, SubFilters and the two arithmetic operands nest
		/// further expressions, so one instance can form a tree.
		/// </summary>
		public BaseExpression FunctionArgument { get; set; }
		public BaseExpression[] FunctionArguments { get; set; }

		public DateDiffQueryFunctionInterval DateDiffInterval { get; set; }
		public DatePart DatePartType { get; set; }
		public Common.AggregationType AggregationType { get; set; }
		public AggregationEvalType AggregationEvalType { get; set; }

		public Filters SubFilters { get; set; }

		public Common.ArithmeticOperation ArithmeticOperation { get; set; }

		public BaseExpression LeftArithmeticOperand { get; set; }

		public BaseExpression RightArithmeticOperand { get; set; }
	}

	public class ColumnExpression : BaseExpression
	{
	}
}
