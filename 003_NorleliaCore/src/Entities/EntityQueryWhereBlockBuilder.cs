/*
 * Translates the predicate of a LINQ Where call into filters on the root visitor's
 * EntitySchemaQuery. BuildBlock visits the source sequence first, records the query's root schema,
 * then CreateFilter walks the predicate recursively. Comparisons become single filters. AndAlso,
 * OrElse and Not become nested filter collections. Method calls become string-match filters, or,
 * for Any, are rewritten by the back-reference builder and filtered again. Operands go through
 * CreateExpression, which turns constants into parameters and member chains into column paths.
 * Supported calls, DateTime parts, string lengths and arithmetic become query functions.
 * _currentRootSchema is shared state and must be set before CreateFilter runs.
 */
namespace Norlelia.Core.Entities {
	using System;
	using System.Linq.Expressions;
	using System.Text.RegularExpressions;
	using Norlelia.Common;
	using Norlelia.Core.DB;

	internal class EntityQueryWhereBlockBuilder : EntityQueryBaseBlockBuilder {

		#region Nested: Functions

		private class Functions
		{
			#region Constants: Public

			public const string Trim = "Trim";
			public const string ToUpper = "ToUpper";
			public const string ToLower = "ToLower";
			public const string Length = "Length";
			public const string Contains = "Contains";
			public const string StartsWith = "StartsWith";
			public const string EndsWith = "EndsWith";
			public const string Month = "Month";
			public const string Year = "Year";
			public const string Day = "Day";
			public const string Any = "Any";
			public const string All = "All";

			#endregion
		}
		
		#endregion
		
		#region Nested: PathUtils

		/// <summary>
		/// Shortens a column path that joins a lookup only to read that lookup's primary column, so
		/// the filter uses the lookup column itself. MatchColumn and GetRefColumnPath pass their
		/// results through thread-static fields, so a match must be used on the same thread before
		/// the next match. Example: for "[T:C:P].R.Id", if the column at "[T:C:P].R" is a lookup
		/// whose reference schema has primary column Id, the result is "[T:C:P].R".
		/// </summary>
		private static class PathUtils
		{
			
			#region Constants: Private

			private const string RefColumnPathFormat = "[{0}:{1}:{2}].{3}";

			#endregion

			#region Fields: Private

			[ThreadStatic]
			private static string _tableName;
			[ThreadStatic]
			private static string _columnName;
			[ThreadStatic]
			private static string _primaryColumnName;
			[ThreadStatic]
			private static string _refColumnName;
			[ThreadStatic]
			private static string _refPrimaryColumnName;

			/// <summary>
			/// The path must end with two dot-separated names after the bracketed part. The third
			/// name inside the brackets may be empty: for "[T:C].R.Id", PrimaryColumnName is empty
			/// and GetRefColumnPath yields "[T:C:].R".
			/// </summary>
			private static readonly Regex _regexColumnNameParser = new Regex(
			 @"\[(?<TableName>[\w\-]+):(?<ColumnName>[\w\-]+):?(?<PrimaryColumnName>[\w\-]*)\]\.(?<RefColumnName>[\w\-]+)\.(?<RefPrimaryColumnName>[\w\-]+)$");

			#endregion

			#region Methods: Private

			/// <summary>
			/// The fields are overwritten only when the match succeeds; on failure they keep the
			/// previous match, and RemoveExcessiveJoin returns before reading them.
			/// </summary>
			private static bool MatchColumn(string path) {
				Match match = _regexColumnNameParser.Match(path);
				if(match.Success) {
					_tableName = match.Groups["TableName"].Value;
					_columnName = match.Groups["ColumnName"].Value;
					_primaryColumnName = match.Groups["PrimaryColumnName"].Value;
					_refColumnName = match.Groups["RefColumnName"].Value;
					_refPrimaryColumnName = match.Groups["RefPrimaryColumnName"].Value;
				}
				return match.Success;
			}

			private static string GetRefColumnPath() {
				return string.Format(RefColumnPathFormat, _tableName, _columnName, _primaryColumnName,
					_refColumnName);
			}

			#endregion

			#region Methods: Public

			/// <summary>
			/// Returns the path unchanged in three cases: it does not match, the shortened path is
			/// not a lookup column, or its last name is not the reference schema's primary column.
			/// </summary>
			public static string RemoveExcessiveJoin(string path, EntitySchema rootSchema) {
				if(!MatchColumn(path)) {
					return path;
				}
				var schemaColumn = rootSchema.GetSchemaColumnByPath(GetRefColumnPath());
				if(!schemaColumn.IsLookupType) {
					return path;
				}
				if(_refPrimaryColumnName != schemaColumn.ReferenceSchema.GetPrimaryColumnName()) {
					return path;
				}
				return GetRefColumnPath();
			}

			#endregion

		}

		#endregion

		#region Fields: Private

		/// <summary>
		/// Set in BuildBlock before filters are built; every member path in CreateExpression is
		/// resolved and shortened against this schema.
		/// </summary>
		private EntitySchema _currentRootSchema;
		private readonly ColumnPathBuilder _columnPathBuilder = new ColumnPathBuilder();
		private readonly BackReferencePropertyAccessorBuilder _backReferencePropertyAccessorBuilder =
			new BackReferencePropertyAccessorBuilder();

		#endregion

		#region Constructors: Public

		public EntityQueryWhereBlockBuilder(EntityQueryProvider rootVisitor)
			: base(rootVisitor) {
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// For AndAlso and OrElse, both sides are turned into filters recursively, so a &amp;&amp;
		/// b &amp;&amp; c yields an And collection holding (a And b) and c. For Not, the operand's
		/// filter is wrapped in a collection with IsNot set.
		/// </summary>
		private IEntitySchemaQueryFilterItem CreateFilter(Expression node) {
			node = SkipRudimentExpression(node);
			var filterType = GetFilterType(node);
			switch(filterType) {
				case FilterType.SimpleFilter:
					return CreateSimpleFilter((BinaryExpression)node);
				case FilterType.FilterSet:
					var filterCollection = new EntitySchemaQueryFilterCollection(RootVisitor.EntitySchemaQuery);
					var binaryExpression = (BinaryExpression)node;
					filterCollection.LogicalOperation = GetLogicalOperationStrict(binaryExpression);
					filterCollection.Add(CreateFilter(binaryExpression.Left));
					filterCollection.Add(CreateFilter(binaryExpression.Right));
					return filterCollection;
				case FilterType.NotFilter:
					var notFilterSet = new EntitySchemaQueryFilterCollection(RootVisitor.EntitySchemaQuery);
					notFilterSet.IsNot = true;
					notFilterSet.Add(CreateFilter(((UnaryExpression)node).Operand));
					return notFilterSet;
				case FilterType.Function:
					return CreateFunctionFilter((MethodCallExpression)node);
				default:
					throw new NotSupportedException(node.NodeType.ToString());
			}
		}

		/// <summary>
		/// A null constant gives a null expression, so comparing a column with null becomes a
		/// one-sided IsNull or IsNotNull filter. For example, x.Name == null becomes IsNull on
		/// Name. Any other comparison against null throws, and so does null compared with null.
		/// </summary>
		private EntitySchemaQueryFilter CreateSimpleFilter(BinaryExpression binary) {
			FilterComparisonType comparisonType = GetComparisonType(binary);
			EntitySchemaQueryExpression left = CreateExpression(binary.Left);
			EntitySchemaQueryExpression right = CreateExpression(binary.Right);
			if (left == null && right == null) {
				throw new ArgumentException("leftExpression == null && rightExpressions == null");
			}
			if (left != null && right != null) {
				return new EntitySchemaQueryFilter(comparisonType) {
					LeftExpression = left,
					RightExpressions = { right }
				};
			}
			switch(comparisonType) {
				case FilterComparisonType.Equal:
					comparisonType = FilterComparisonType.IsNull;
					break;
				case FilterComparisonType.NotEqual:
					comparisonType = FilterComparisonType.IsNotNull;
					break;
				default:
					throw new ArgumentException(comparisonType.ToString());
			}
			return new EntitySchemaQueryFilter(comparisonType) {
				LeftExpression = left ?? right
			};
		}

		/// <summary>
		/// Contains, StartsWith and EndsWith put the receiver on the left and the first argument on
		/// the right. Any is rewritten into a predicate by the back-reference builder and filtered
		/// again. Every other name, including All, throws.
		/// </summary>
		private IEntitySchemaQueryFilterItem CreateFunctionFilter(MethodCallExpression method) {
			string methodName = method.Method.Name;
			FilterComparisonType comparisonType;
			switch(methodName) {
				case Functions.Contains:
					comparisonType = FilterComparisonType.Contain;
					break;
				case Functions.StartsWith:
					comparisonType = FilterComparisonType.StartWith;
					break;
				case Functions.EndsWith:
					comparisonType = FilterComparisonType.EndWith;
					break;
				case Functions.Any:
					Expression includesFilterExpression = BuildBackRefPropertyAccesor(method);
					return CreateFilter(includesFilterExpression);
				default:
					throw new NotSupportedException(methodName);
			}
			return new EntitySchemaQueryFilter(comparisonType) {
								LeftExpression = CreateExpression(method.Object),
								RightExpressions = { CreateExpression(method.Arguments[0]) }
							};
		}

		private EntitySchemaQueryExpression CreateExpression(Expression node) {
			switch(node.NodeType) {
				case ExpressionType.Constant:
					return CreateConstantExpression((ConstantExpression)node);
				case ExpressionType.MemberAccess:
					var memberNode = node as MemberExpression;
					// Members read from a DateTime value and string Length become functions over
					// the owner's path. Every other member access is taken as a column path.
					if(memberNode.Expression.Type.FullName == "System.DateTime"
						|| (memberNode.Expression.Type.FullName == "System.String" && memberNode.Member.Name == "Length")) {
						return CreateMemberAccessExpression(node as MemberExpression);
					}
					string path = _columnPathBuilder.Build(node);
					path = PathUtils.RemoveExcessiveJoin(path, _currentRootSchema);
					return EntitySchemaQuery.CreateSchemaColumnExpression(RootVisitor.EntitySchemaQuery, _currentRootSchema,
						path);
				case ExpressionType.Call:
					var methodCall = (MethodCallExpression)node;
					return CreateFunctionColumnExpression(methodCall);
				// Casts are unwrapped, so a converted member compares as the underlying column.
				case ExpressionType.Convert:
					return CreateExpression(((UnaryExpression)node).Operand);
				case ExpressionType.Add:
				case ExpressionType.Subtract:
				case ExpressionType.Divide:
				case ExpressionType.Multiply:
					return CreateArithmeticOperationExpression((BinaryExpression)node);
				case ExpressionType.Lambda:
					return CreateExpression(((LambdaExpression)node).Body);
				default:
					throw new NotSupportedException(node.NodeType.ToString());
			}
		}

		private Expression BuildBackRefPropertyAccesor(MethodCallExpression method) {
			return _backReferencePropertyAccessorBuilder.Build(method);
		}

		/// <summary>
		/// Only Month, Year, Day and Length are mapped; any other member, such as Hour, throws.
		/// These paths are built without RemoveExcessiveJoin.
		/// </summary>
		private EntitySchemaQueryExpression CreateMemberAccessExpression(MemberExpression memberNode) {
			switch(memberNode.Member.Name) {
				case Functions.Month:
					return new EntitySchemaQueryExpression(
						RootVisitor.EntitySchemaQuery.CreateMonthFunction(_columnPathBuilder.Build(memberNode.Expression)));
				case Functions.Year:
					return new EntitySchemaQueryExpression(
						RootVisitor.EntitySchemaQuery.CreateYearFunction(_columnPathBuilder.Build(memberNode.Expression)));
				case Functions.Day:
					return new EntitySchemaQueryExpression(
						RootVisitor.EntitySchemaQuery.CreateDayFunction(_columnPathBuilder.Build(memberNode.Expression)));
				case Functions.Length:
					return new EntitySchemaQueryExpression(
						RootVisitor.EntitySchemaQuery.CreateLengthFunction(_columnPathBuilder.Build(memberNode.Expression)));
				default:
					throw new NotSupportedException(memberNode.Member.Name);
			}
		}

		/// <summary>
		/// Both operands are built before the operator is chosen, so nested arithmetic recurses
		/// through CreateExpression. The operator overloads of EntitySchemaQueryExpression then
		/// combine them.
		/// </summary>
		private EntitySchemaQueryExpression CreateArithmeticOperationExpression(BinaryExpression node) {
			EntitySchemaQueryExpression leftExpression = CreateExpression(node.Left);
			EntitySchemaQueryExpression rightExpression = CreateExpression(node.Right);
			switch(node.NodeType) {
				case ExpressionType.Add:
					return leftExpression + rightExpression;
				case ExpressionType.Subtract:
					return leftExpression - rightExpression;
				case ExpressionType.Divide:
					return leftExpression / rightExpression;
				case ExpressionType.Multiply:
					return leftExpression * rightExpression;
				default:
					throw new NotSupportedException();
			}
		}

		/// <summary>
		/// A null value returns null, which CreateSimpleFilter reads as a request for IsNull or
		/// IsNotNull. Primitive values become query parameters; any other type throws.
		/// </summary>
		private EntitySchemaQueryExpression CreateConstantExpression(ConstantExpression node) {
			if (node.Value == null) {
				return null;
			}
			if(EntityQueryUtilities.IsPrimitiveType(node.Type)) {
				return EntitySchemaQuery.CreateParameterExpression(node.Value);
			}
			throw new NotSupportedException(node.Type.ToString());
		}

		/// <summary>
		/// Handles only ToUpper, Trim and Length, each applied to the column path of the call's
		/// receiver. Any other method name, ToLower included, throws NotSupportedException.
		/// </summary>
		private EntitySchemaQueryExpression CreateFunctionColumnExpression(MethodCallExpression node) {
			string methodName = node.Method.Name;
			if(methodName == Functions.ToUpper) {
				string path = _columnPathBuilder.Build(node.Object);
				return new EntitySchemaQueryExpression(RootVisitor.EntitySchemaQuery.CreateUpperFunction(path));
			}
			if(methodName == Functions.Trim) {
				string path = _columnPathBuilder.Build(node.Object);
				return new EntitySchemaQueryExpression(RootVisitor.EntitySchemaQuery.CreateTrimFunction(path));
			}
			if(methodName == Functions.Length) {
				string path = _columnPathBuilder.Build(node.Object);
				return new EntitySchemaQueryExpression(RootVisitor.EntitySchemaQuery.CreateLengthFunction(path));
			}
			throw new NotSupportedException(methodName);
		}

		/// <summary>
		/// Only the short-circuit operators are accepted; a non-short-circuit And or Or node never
		/// reaches here, because GetFilterType rejects it first.
		/// </summary>
		private LogicalOperationStrict GetLogicalOperationStrict(BinaryExpression node) {
			switch(node.NodeType) {
				case ExpressionType.AndAlso:
					return LogicalOperationStrict.And;
				case ExpressionType.OrElse:
					return LogicalOperationStrict.Or;
				default:
					throw new NotSupportedException(node.NodeType.ToString());
			}
		}

		private FilterComparisonType GetComparisonType(BinaryExpression node) {
			switch(node.NodeType) {
				case ExpressionType.Equal:
					return FilterComparisonType.Equal;
				case ExpressionType.NotEqual:
					return FilterComparisonType.NotEqual;
				case ExpressionType.GreaterThan:
					return FilterComparisonType.Greater;
				case ExpressionType.GreaterThanOrEqual:
					return FilterComparisonType.GreaterOrEqual;
				case ExpressionType.LessThan:
					return FilterComparisonType.Less;
				case ExpressionType.LessThanOrEqual:
					return FilterComparisonType.LessOrEqual;
				default:
					throw new NotSupportedException(node.NodeType.ToString());
			}
		}

		/// <summary>
		/// Call nodes are taken as function filters, so a bare boolean member used as a predicate,
		/// such as x.IsActive, throws here.
		/// </summary>
		private FilterType GetFilterType(Expression expression) {
			switch(expression.NodeType) {
				case ExpressionType.Equal:
				case ExpressionType.NotEqual:
				case ExpressionType.GreaterThan:
				case ExpressionType.GreaterThanOrEqual:
				case ExpressionType.LessThan:
				case ExpressionType.LessThanOrEqual:
					return FilterType.SimpleFilter;
				case ExpressionType.AndAlso:
				case ExpressionType.OrElse:
					return FilterType.FilterSet;
				case ExpressionType.Not:
					return FilterType.NotFilter;
				case ExpressionType.Call:
					return FilterType.Function;
				default:
					throw new NotSupportedException(expression.NodeType.ToString());
			}

		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Arguments[0] is the source sequence and is visited first, so the root visitor's query
		/// and root schema exist before the predicate in Arguments[1] is translated. The node is
		/// returned unchanged.
		/// </summary>
		public override Expression BuildBlock(MethodCallExpression node) {
			RootVisitor.Visit(node.Arguments[0]);
			var filterExpression = node.Arguments[1];
			_currentRootSchema = RootVisitor.EntitySchemaQuery.RootSchema;
			IEntitySchemaQueryFilterItem filterItem = CreateFilter(filterExpression);
			// A top-level And group without negation is merged into the query's own Filters, so
			// no extra nesting is added. Any other group or a single filter is added as it is.
			if (filterItem is EntitySchemaQueryFilterCollection
				&& ((EntitySchemaQueryFilterCollection) filterItem).LogicalOperation == LogicalOperationStrict.And
				&& !((EntitySchemaQueryFilterCollection) filterItem).IsNot) {
				var filterCollection = (EntitySchemaQueryFilterCollection) filterItem;
				// Only an And collection with IsNot false reaches this branch, so the query's
				// Filters are set to And and not negated before the children are copied.
				RootVisitor.EntitySchemaQuery.Filters.LogicalOperation = filterCollection.LogicalOperation;
				RootVisitor.EntitySchemaQuery.Filters.IsNot = filterCollection.IsNot;
				foreach (var filter in filterCollection) {
					RootVisitor.EntitySchemaQuery.Filters.Add(filter);
				}
			} else {
				RootVisitor.EntitySchemaQuery.Filters.Add(filterItem);
			}
			return node;
		}

		#endregion
	}
}
