/*
 * Represents one column-level node of a query: a column reference, parameter, sub-select, CASE,
 * function call or binary arithmetic operation, with ExpressionType telling which payload property
 * is meaningful. Each typed constructor sets ExpressionType together with its matching property,
 * while the parameterless one leaves every property at its default. The static Add, Subtract,
 * Multiply and Divide methods and their operators join two nodes into a new ArithmeticOperation
 * node that refers to both operands without copying them, so larger expressions form a tree. The
 * copy constructor, used by Clone, walks that tree and copies each nested part.
 */
namespace Norlelia.Core.DB
{
	using Norlelia.Common;
	#region Class: QueryColumnExpression

	public class QueryColumnExpression : IQueryExpression, IQueryColumnExpressionConvertible, System.ICloneable
	{
		#region Constructors: Public

		public QueryColumnExpression() {
		}

		public QueryColumnExpression(string sourceColumnAlias)
		{
			this.ExpressionType = QueryColumnExpressionType.SourceColumnAlias;
			this.SourceColumnAlias = sourceColumnAlias;
		}

		public QueryColumnExpression(string sourceAlias, string sourceColumnAlias)
		{
			this.ExpressionType = QueryColumnExpressionType.SourceColumnAlias;
			this.SourceAlias = sourceAlias;
			this.SourceColumnAlias = sourceColumnAlias;
		}

		public QueryColumnExpression(QueryParameter parameter)
		{
			this.ExpressionType = QueryColumnExpressionType.Parameter;
			this.Parameter = parameter;
		}

		public QueryColumnExpression(Select subSelect)
		{
			this.ExpressionType = QueryColumnExpressionType.SubSelect;
			this.SubSelect = subSelect;
		}

		public QueryColumnExpression(Select subSelect, string alias)
		{
			this.ExpressionType = QueryColumnExpressionType.SubSelect;
			this.SubSelect = subSelect;
			this.Alias = alias;
		}

		/// <summary>
		/// A null query is accepted and gives a SubSelect node whose SubSelect is null; any other
		/// Query that is not a Select throws InvalidTypeCastException, so only Select instances end
		/// up stored.
		/// </summary>
		public QueryColumnExpression(Query subSelectQuery) {
			Select subSelect = subSelectQuery as Select;
			if (subSelect == null && subSelectQuery != null) {
				throw new Norlelia.Common.InvalidTypeCastException(subSelectQuery.GetType(), typeof(Select));
			}
			this.ExpressionType = QueryColumnExpressionType.SubSelect;
			this.SubSelect = subSelect;
		}

		/// <summary>
		/// The single-argument constructor runs first, so Alias is set only after its type check
		/// has passed.
		/// </summary>
		public QueryColumnExpression(Query subSelectQuery, string alias) : this(subSelectQuery) {
			this.Alias = alias;
		}

		public QueryColumnExpression(QueryCase queryCase)
		{
			this.ExpressionType = QueryColumnExpressionType.Case;
			this.Case = queryCase;
		}

		public QueryColumnExpression(QueryCase queryCase, string alias)
		{
			this.ExpressionType = QueryColumnExpressionType.Case;
			this.Case = queryCase;
			this.Alias = alias;
		}

		public QueryColumnExpression(QueryFunction queryFunction)
		{
			this.ExpressionType = QueryColumnExpressionType.Function;
			this.Function = queryFunction;
		}

		public QueryColumnExpression(QueryFunction queryFunction, string alias)
		{
			this.ExpressionType = QueryColumnExpressionType.Function;
			this.Function = queryFunction;
			this.Alias = alias;
		}

		public QueryColumnExpression(ArithmeticOperation arithmeticOperation,
			QueryColumnExpression leftArithmeticOperand, QueryColumnExpression rightArithmeticOperand)
		{
			// Operands are stored by reference with no null check; a tree such as a + b keeps
			// pointing at the original a and b nodes.
			this.ExpressionType = QueryColumnExpressionType.ArithmeticOperation;
			this.ArithmeticOperation = arithmeticOperation;
			this.LeftArithmeticOperand = leftArithmeticOperand;
			this.RightArithmeticOperand = rightArithmeticOperand;
		}

		public QueryColumnExpression(ArithmeticOperation arithmeticOperation,
										QueryColumnExpression leftArithmeticOperand,
										QueryColumnExpression rightArithmeticOperand,
										string alias)
			: this(arithmeticOperation, leftArithmeticOperand, rightArithmeticOperand)
		{
			this.Alias = alias;
		}

		public QueryColumnExpression(QueryColumnExpression source)
		{
			// Deep copy: Parameter, SubSelect and Case go through their own copy constructors,
			// Function through ICloneable.Clone, and both arithmetic operands recurse into this
			// constructor, so (a + b) * c is copied node by node. ConstValue is assigned as the
			// same object reference, and null members stay null.
			this.ExpressionType = source.ExpressionType;
			this.IsBlock = source.IsBlock;
			this.IsNegative = source.IsNegative;
			this.Alias = source.Alias;
			this.SourceAlias = source.SourceAlias;
			this.SourceColumnAlias = source.SourceColumnAlias;
			this.ConstValue = source.ConstValue;
			QueryParameter parameter = source.Parameter;
			if (parameter != null) {
				this.Parameter = new QueryParameter(parameter);
			}
			Select subSelect = source.SubSelect;
			if (subSelect != null) {
				this.SubSelect = new Select(subSelect);
			}
			QueryCase queryCase = source.Case;
			if (queryCase != null) {
				this.Case = new QueryCase(queryCase);
			}
			QueryFunction queryFunction = source.Function;
			if (queryFunction != null) {
				// The cast back to QueryFunction throws InvalidCastException if the function's
				// Clone returns an object of another type.
				this.Function = (QueryFunction)((System.ICloneable)queryFunction).Clone();
			}
			// Copied for every node type, including non-arithmetic ones, where it keeps whatever
			// value the source had.
			this.ArithmeticOperation = source.ArithmeticOperation;
			QueryColumnExpression leftArithmeticOperand = source.LeftArithmeticOperand;
			if (leftArithmeticOperand != null) {
				this.LeftArithmeticOperand = new QueryColumnExpression(leftArithmeticOperand);
			}
			QueryColumnExpression rightArithmeticOperand = source.RightArithmeticOperand;
			if (rightArithmeticOperand != null) {
				this.RightArithmeticOperand = new QueryColumnExpression(rightArithmeticOperand);
			}
			this.SqlText = source.SqlText;
		}
		#endregion

		#region Properties: Public

		/// <summary>
		/// Selects which payload property the node uses; the payload properties of other kinds are
		/// normally left null.
		/// </summary>
		public QueryColumnExpressionType ExpressionType { get; set; }

		public bool IsBlock { get; set; }

		public bool IsNegative { get; set; }

		public string Alias { get; set; }

		public string SourceAlias { get; set; }

		public string SourceColumnAlias { get; set; }

		public object ConstValue { get; set; }

		public QueryParameter Parameter { get; set; }

		public Select SubSelect { get; set; }

		[System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly",
			Justification = "Соответствует спецификации")]
		public QueryCase Case { get; set; }

		public QueryFunction Function { get; set; }

		public Norlelia.Common.ArithmeticOperation ArithmeticOperation { get; set; }

		public QueryColumnExpression LeftArithmeticOperand { get; set; }

		public QueryColumnExpression RightArithmeticOperand { get; set; }

		public string SqlText { get; set; }

		#endregion

		#region Methods: Public

		/// <summary>
		///  Оператор унарный минус, возвращает выражение, возвращаемое <see cref="QueryColumnExpression"/>,
		///станет отрицательным. К примеру, если выражение имело тип <code>ConstValue</code>
		///со значением 100, после применения оператора выражение стало бы иметь значение -100
		/// </summary>
		public static QueryColumnExpression Negate(QueryColumnExpression operand)
		{
			// Changes and returns the same instance rather than a new one, so every tree that
			// already refers to the operand sees it as negative; applying it twice still leaves
			// IsNegative true.
			operand.IsNegative = true;
			return operand;
		}

		public static QueryColumnExpression operator -(QueryColumnExpression operand)
		{
			return Negate(operand);
		}

		public static QueryColumnExpression Add(QueryColumnExpression leftOperand, QueryColumnExpression rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Add, leftOperand, rightOperand);
		}

		public static QueryColumnExpression operator +(QueryColumnExpression leftOperand, QueryColumnExpression rightOperand)
		{
			// Same result as Add. The overloads taking IQueryColumnExpressionConvertible call
			// GetQueryColumnExpression on that side first, and for a QueryColumnExpression that
			// yields the instance itself.
			return new QueryColumnExpression(ArithmeticOperation.Add, leftOperand, rightOperand);
		}

		public static QueryColumnExpression operator +(QueryColumnExpression leftOperand, IQueryColumnExpressionConvertible rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Add, leftOperand, rightOperand.GetQueryColumnExpression());
		}

		public static QueryColumnExpression operator +(IQueryColumnExpressionConvertible leftOperand, QueryColumnExpression rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Add, leftOperand.GetQueryColumnExpression(), rightOperand);
		}

		public static QueryColumnExpression Subtract(QueryColumnExpression leftOperand, QueryColumnExpression rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Subtract, leftOperand, rightOperand);
		}

		public static QueryColumnExpression operator -(QueryColumnExpression leftOperand, QueryColumnExpression rightOperand)
		{
			// Operand order is kept as written: for a - b, a becomes the left operand and b the
			// right, which matters for subtraction and division.
			return new QueryColumnExpression(ArithmeticOperation.Subtract, leftOperand, rightOperand);
		}

		public static QueryColumnExpression operator -(QueryColumnExpression leftOperand, IQueryColumnExpressionConvertible rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Subtract, leftOperand, rightOperand.GetQueryColumnExpression());
		}

		public static QueryColumnExpression operator -(IQueryColumnExpressionConvertible leftOperand, QueryColumnExpression rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Subtract, leftOperand.GetQueryColumnExpression(), rightOperand);
		}

		public static QueryColumnExpression Multiply(QueryColumnExpression leftOperand, QueryColumnExpression rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Multiply, leftOperand, rightOperand);
		}

		public static QueryColumnExpression operator *(QueryColumnExpression leftOperand, QueryColumnExpression rightOperand)
		{
			return Multiply(leftOperand, rightOperand);
		}

		public static QueryColumnExpression operator *(QueryColumnExpression leftOperand, IQueryColumnExpressionConvertible rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Multiply, leftOperand, rightOperand.GetQueryColumnExpression());
		}

		public static QueryColumnExpression operator *(IQueryColumnExpressionConvertible leftOperand, QueryColumnExpression rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Multiply, leftOperand.GetQueryColumnExpression(), rightOperand);
		}

		public static QueryColumnExpression Divide(QueryColumnExpression leftOperand, QueryColumnExpression rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Divide, leftOperand, rightOperand);
		}

		public static QueryColumnExpression operator /(QueryColumnExpression leftOperand, QueryColumnExpression rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Divide, leftOperand, rightOperand);
		}

		public static QueryColumnExpression operator /(QueryColumnExpression leftOperand, IQueryColumnExpressionConvertible rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Divide, leftOperand, rightOperand.GetQueryColumnExpression());
		}

		public static QueryColumnExpression operator /(IQueryColumnExpressionConvertible leftOperand, QueryColumnExpression rightOperand)
		{
			return new QueryColumnExpression(ArithmeticOperation.Divide, leftOperand.GetQueryColumnExpression(), rightOperand);
		}

		public object Clone()
		{
			return new QueryColumnExpression(this);
		}

		public QueryColumnExpression Block()
		{
			// Sets the flag on this instance and returns it for chaining, as in (a + b).Block();
			// like Negate, it makes no copy.
			this.IsBlock = true;
			return this;
		}

		#endregion

		#region Methods: Public

		public QueryColumnExpression GetQueryColumnExpression()
		{
			// Lets a QueryColumnExpression be passed wherever an IQueryColumnExpressionConvertible
			// is expected, returning the instance itself without copying.
			return this;
		}

		#endregion
	}

	#endregion
}
