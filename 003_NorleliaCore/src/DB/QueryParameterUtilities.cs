/*
 * Collects the parameters a query uses by walking its parts (joins, column expressions, CASE
 * branches, functions, conditions, ORDER BY items, modify values and sub-select lists) and adding
 * each one found to a shared result collection that the caller passes in. Every overload adds
 * through AddIfNotExists or AddRangeIfNotExists, so a parameter reached by several paths is added
 * once. Overloads call each other recursively, so nested expressions are covered to any depth.
 * Sub-selects add the set from their own GetUsingParameters, and functions add theirs through
 * their own AddUsingParameters, instead of this class walking inside them.
 */
namespace Norlelia.Core.DB
{
    using Norlelia.Common;

    #region Class: QueryParameterUtilities

    public static class QueryParameterUtilities
    {

    	#region Methods: Public

    	/// <summary>
    	/// Each join adds parameters from its source (only when that source is a sub-select) and
    	/// then from its ON condition.
    	/// </summary>
    	public static void AddUsingParameters(JoinCollection joins, QueryParameterCollection resultParameters) {
    		foreach (Join join in joins) {
    			AddUsingParameters(join.SourceExpression, resultParameters);
    			AddUsingParameters(join.Condition, resultParameters);
    		}
    	}

    	public static void AddUsingParameters(QueryColumnExpressionCollection columnExpressions,
    			QueryParameterCollection resultParameters) {
    		foreach (QueryColumnExpression columnExpression in columnExpressions) {
    			AddUsingParameters(columnExpression, resultParameters);
    		}
    	}

    	/// <summary>
    	/// WHEN conditions and THEN results are visited in branch order, and the ELSE expression
    	/// last.
    	/// </summary>
    	public static void AddUsingParameters(QueryCase queryCase, QueryParameterCollection resultParameters) {
    		foreach (QueryCaseItem caseItem in queryCase) {
    			AddUsingParameters(caseItem.Condition, resultParameters);
    			AddUsingParameters(caseItem.ResultExpression, resultParameters);
    		}
    		AddUsingParameters(queryCase.ElseExpression, resultParameters);
    	}

    	/// <summary>
    	/// Table names and raw SQL text sources add nothing; only a sub-select source adds
    	/// parameters, taken from that Select's own GetUsingParameters.
    	/// </summary>
    	public static void AddUsingParameters(QuerySourceExpression sourceExpression,
    			QueryParameterCollection resultParameters) {
    		if (sourceExpression == null) {
    			return;
    		}
    		if (sourceExpression.ExpressionType == QuerySourceExpressionType.SubSelect) {
    			resultParameters.AddRangeIfNotExists(sourceExpression.SubSelect.GetUsingParameters());
    		}
    	}

		public static void AddUsingParameters(QueryFunction queryFunction, QueryParameterCollection resultParameters) {
			if (queryFunction == null) {
				return;
			}
    		queryFunction.AddUsingParameters(resultParameters);
		}

    	/// <summary>
    	/// Null expressions add nothing, as do expression types with no case below, such as plain
    	/// column references.
    	/// </summary>
    	public static void AddUsingParameters(QueryColumnExpression columnExpression,
    			QueryParameterCollection resultParameters) {
    		if (columnExpression == null) {
    			return;
    		}
    		switch (columnExpression.ExpressionType) {
    			case QueryColumnExpressionType.Parameter:
    				// The parameter is flagged as auto-added before it is stored, and the flag is
    				// set even when an equal parameter is already in the result.
    				columnExpression.Parameter.IsAutoAdded = true;
    				resultParameters.AddIfNotExists(columnExpression.Parameter);
    				break;
    			case QueryColumnExpressionType.SubSelect:
    				resultParameters.AddRangeIfNotExists(columnExpression.SubSelect.GetUsingParameters());
    				break;
    			case QueryColumnExpressionType.Case:
    				AddUsingParameters(columnExpression.Case, resultParameters);
    				break;
				case QueryColumnExpressionType.Function:
					AddUsingParameters(columnExpression.Function, resultParameters);
					break;
    			case QueryColumnExpressionType.ArithmeticOperation:
    				// Both operands recurse, so for @a + (@b * @c) the left operand adds @a and
    				// the right one adds @b and @c.
    				AddUsingParameters(columnExpression.LeftArithmeticOperand, resultParameters);
    				AddUsingParameters(columnExpression.RightArithmeticOperand, resultParameters);
    				break;
    		}
    	}

    	public static void AddUsingParameters(ModifyQueryColumnValueCollection columnValues,
    			QueryParameterCollection resultParameters) {
    		foreach (ModifyQueryColumnValue columnValue in columnValues) {
    			AddUsingParameters(columnValue.ValueExpression, resultParameters);
    		}
    	}

    	public static void AddUsingParameters(OrderByItemCollection orderByItems, QueryParameterCollection resultParameters) {
    		foreach (OrderByItem orderByItem in orderByItems) {
    			AddUsingParameters(orderByItem.Expression, resultParameters);
    		}
    	}

    	/// <summary>
    	/// The left side, the right-hand expressions and then each nested condition are visited,
    	/// with nested groups handled by recursion to any depth.
    	/// </summary>
    	public static void AddUsingParameters(QueryCondition condition, QueryParameterCollection resultParameters) {
    		AddUsingParameters(condition.LeftExpression, resultParameters);
    		AddUsingParameters(condition.RightExpressions, resultParameters);
    		foreach (QueryCondition itemCondition in condition) {
    			AddUsingParameters(itemCondition, resultParameters);
    		}
    	}

    	public static void AddUsingParameters(SelectQueryCollection queries, QueryParameterCollection resultParameters) {
    		foreach (Select query in queries) {
    			resultParameters.AddRangeIfNotExists(query.GetUsingParameters());
    		}
    	}

    	#endregion

    }

    #endregion

}
