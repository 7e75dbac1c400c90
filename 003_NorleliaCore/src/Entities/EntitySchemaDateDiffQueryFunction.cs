/*
 * Counts interval units between two dates in an entity schema query. The start and end expressions
 * supply the joins, the alias and the caption. At build time both become query column expressions
 * inside a DateDiffQueryFunction, whose result is typed Integer. Clone uses the copy constructor,
 * which wraps each source argument in a new expression.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaDateDiffQueryFunction

	/// <summary>
	/// Number of units of the interval from its start date argument to its end date argument.
	/// </summary>
	public class EntitySchemaDateDiffQueryFunction : EntitySchemaQueryFunction
	{

		#region Constructors: Public

		public EntitySchemaDateDiffQueryFunction(EntitySchemaQuery parentQuery, DateDiffQueryFunctionInterval interval,
				EntitySchemaQueryExpression startDateExpression, EntitySchemaQueryExpression endDateExpression)
				: base(parentQuery) {
			Interval = interval;
			StartDateExpression = startDateExpression;
			EndDateExpression = endDateExpression;
		}

		public EntitySchemaDateDiffQueryFunction(EntitySchemaDateDiffQueryFunction source) : base(source) {
			Interval = source.Interval;
			StartDateExpression = new EntitySchemaQueryExpression(source.StartDateExpression);
			EndDateExpression = new EntitySchemaQueryExpression(source.EndDateExpression);
		}

		#endregion

		#region Properties: Public

		public DateDiffQueryFunctionInterval Interval { get; set; }

		public EntitySchemaQueryExpression StartDateExpression { get; set; }

		public EntitySchemaQueryExpression EndDateExpression { get; set; }

		public override string QueryAlias {
			get {
				// The alias is "DateDiff", then the interval name, then the start date's alias,
				// which is empty when the start is null.
				return "DateDiff" + Interval + StartDateExpression?.QueryColumnAlias;
			}
		}

		#endregion

		#region Methods: Internal

		internal override void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			StartDateExpression?.AddUsingJoinedExpressions(expressions);
			EndDateExpression?.AddUsingJoinedExpressions(expressions);
		}

		#endregion

		#region Methods: Public

		public override QueryColumnExpression CreateQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			// Unlike DateAdd and DatePart, the interval already has the type the database function
			// takes, so it is passed without conversion. Both date expressions must be set.
			return new QueryColumnExpression(new DateDiffQueryFunction(Interval,
				StartDateExpression.CreateQueryColumnExpression(dbSecurityEngine),
				EndDateExpression.CreateQueryColumnExpression(dbSecurityEngine)));
		}

		public override DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			return dataValueTypeManager.GetInstanceByName("Integer");
		}

		/// <summary>
		/// This checks the argument type, not the result type: only values whose ValueType is
		/// DateTime qualify.
		/// </summary>
		public override bool GetIsSupportedDataValueType(DataValueType dataValueType) {
			return dataValueType.ValueType == typeof(DateTime);
		}

		public override string GetCaption() {
			// A null argument shows as an empty slot, as in "DateDiff(X, , End)".
			return "DateDiff(" + Interval + ", " + StartDateExpression?.GetCaption() + ", "
				+ EndDateExpression?.GetCaption() + ")";
		}

		public override EntitySchemaQueryExpressionCollection GetArguments() {
			EntitySchemaQueryExpressionCollection arguments = base.GetArguments();
			// The start is added before the end, after the base arguments, in the same order as
			// the constructor parameters.
			arguments.Add(StartDateExpression);
			arguments.Add(EndDateExpression);
			return arguments;
		}

		public override object Clone() {
			return new EntitySchemaDateDiffQueryFunction(this);
		}

		#endregion

	}

	#endregion

}
