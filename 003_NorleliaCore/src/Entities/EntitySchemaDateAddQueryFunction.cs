/*
 * Moves a date by a number of interval units in an entity schema query. The number and date
 * expressions supply the joins, the alias and the caption. At build time both become query column
 * expressions inside a DateAddQueryFunction. Clone goes through the copy constructor, which wraps
 * each source argument in a new expression.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaDateAddQueryFunction

	/// <summary>
	/// Date of its date argument moved by a number (its number argument) of units of the interval.
	/// </summary>
	public class EntitySchemaDateAddQueryFunction : EntitySchemaQueryFunction
	{

		#region Constructors: Public

		public EntitySchemaDateAddQueryFunction(EntitySchemaQuery parentQuery,
				EntitySchemaDatePartQueryFunctionInterval interval, EntitySchemaQueryExpression numberExpression,
				EntitySchemaQueryExpression expression)
				: base(parentQuery) {
			Interval = interval;
			NumberExpression = numberExpression;
			Expression = expression;
		}

		public EntitySchemaDateAddQueryFunction(EntitySchemaDateAddQueryFunction source) : base(source) {
			Interval = source.Interval;
			NumberExpression = new EntitySchemaQueryExpression(source.NumberExpression);
			Expression = new EntitySchemaQueryExpression(source.Expression);
		}

		#endregion

		#region Properties: Public

		public EntitySchemaDatePartQueryFunctionInterval Interval { get; set; }

		/// <summary>
		/// Number of units to add.
		/// </summary>
		public EntitySchemaQueryExpression NumberExpression { get; set; }

		/// <summary>
		/// Date the units are added to.
		/// </summary>
		public EntitySchemaQueryExpression Expression { get; set; }

		public override string QueryAlias {
			get {
				// Enum concatenation uses the member name. For example, interval X on a column
				// aliased CreatedOn gives "DateAddXCreatedOn". A null date argument adds nothing,
				// which leaves "DateAdd" and the interval name.
				return "DateAdd" + Interval + Expression?.QueryColumnAlias;
			}
		}

		#endregion

		#region Methods: Internal

		internal override void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			NumberExpression?.AddUsingJoinedExpressions(expressions);
			Expression?.AddUsingJoinedExpressions(expressions);
		}

		#endregion

		#region Methods: Public

		public override QueryColumnExpression CreateQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			// The two interval enums are matched by member name, so each interval used here needs
			// a member of the same name in DatePartQueryFunctionInterval, or Enum.Parse throws
			// ArgumentException. Both argument expressions must be set.
			var interval = (DatePartQueryFunctionInterval)Enum.Parse(typeof(DatePartQueryFunctionInterval),
				Interval.ToString());
			return new QueryColumnExpression(new DateAddQueryFunction(interval,
				NumberExpression.CreateQueryColumnExpression(dbSecurityEngine),
				Expression.CreateQueryColumnExpression(dbSecurityEngine)));
		}

		public override DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			// The result has the date argument's own type, not a type fixed by the function.
			return Expression.GetResultDataValueType(dataValueTypeManager);
		}

		/// <summary>
		/// This checks the argument's type: only values whose ValueType is DateTime qualify.
		/// </summary>
		public override bool GetIsSupportedDataValueType(DataValueType dataValueType) {
			return dataValueType.ValueType == typeof(DateTime);
		}

		public override string GetCaption() {
			// A null argument shows as an empty slot, as in "DateAdd(X, , Date)".
			return "DateAdd(" + Interval + ", " + NumberExpression?.GetCaption() + ", " + Expression?.GetCaption() + ")";
		}

		public override EntitySchemaQueryExpressionCollection GetArguments() {
			EntitySchemaQueryExpressionCollection arguments = base.GetArguments();
			// The number comes before the date, after the base arguments, in the same order as the
			// constructor parameters.
			arguments.Add(NumberExpression);
			arguments.Add(Expression);
			return arguments;
		}

		public override object Clone() {
			return new EntitySchemaDateAddQueryFunction(this);
		}

		#endregion

	}

	#endregion

}
