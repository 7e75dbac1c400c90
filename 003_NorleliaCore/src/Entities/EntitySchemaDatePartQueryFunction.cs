/*
 * Extracts one part of a date in an entity schema query. The interval picks the part, and the
 * single Expression argument supplies the joins, the alias and the caption. At build time the
 * interval is mapped by name to the database enum. The argument then becomes the input of a
 * DatePartQueryFunction, whose result is typed Integer.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaDatePartQueryFunction

	/// <summary>
	/// Part (day, month, year, ...) of the date of its argument.
	/// </summary>
	public class EntitySchemaDatePartQueryFunction : EntitySchemaQueryFunction
	{

		#region Constructors: Public

		/// <summary>
		/// Interval is left at its default value and Expression at null; both must be set before
		/// CreateQueryColumnExpression.
		/// </summary>
		public EntitySchemaDatePartQueryFunction(EntitySchemaQuery parentQuery) : base(parentQuery) {
		}

		public EntitySchemaDatePartQueryFunction(EntitySchemaQuery parentQuery,
				EntitySchemaDatePartQueryFunctionInterval interval, EntitySchemaQueryExpression expression)
				: base(parentQuery) {
			Interval = interval;
			Expression = expression;
		}

		public EntitySchemaDatePartQueryFunction(EntitySchemaDatePartQueryFunction source) : base(source) {
			Interval = source.Interval;
			// A null source argument stays null instead of being wrapped.
			Expression = source.Expression == null ? null : new EntitySchemaQueryExpression(source.Expression);
		}

		#endregion

		#region Properties: Public

		public EntitySchemaDatePartQueryFunctionInterval Interval { get; set; }

		/// <summary>
		/// Argument of the function.
		/// </summary>
		public EntitySchemaQueryExpression Expression { get; set; }

		public override string QueryAlias {
			get {
				// There is no prefix here. For example, interval X on a column aliased CreatedOn
				// gives "XCreatedOn".
				return Interval + Expression?.QueryColumnAlias;
			}
		}

		#endregion

		#region Methods: Internal

		internal override void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			Expression?.AddUsingJoinedExpressions(expressions);
		}

		#endregion

		#region Methods: Public

		public override QueryColumnExpression CreateQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			// Each interval used needs a DatePartQueryFunctionInterval member of the same name, or
			// Enum.Parse throws ArgumentException.
			var interval = (DatePartQueryFunctionInterval)Enum.Parse(typeof(DatePartQueryFunctionInterval),
				Interval.ToString());
			return new QueryColumnExpression(new DatePartQueryFunction(interval,
				Expression.CreateQueryColumnExpression(dbSecurityEngine)));
		}

		public override DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			return dataValueTypeManager.GetInstanceByName("Integer");
		}

		public override bool GetIsSupportedDataValueType(DataValueType dataValueType) {
			return dataValueType.ValueType == typeof(DateTime);
		}

		public override string GetCaption() {
			// For example, interval X on a column captioned Created gives "X(Created)".
			return Interval + "(" + Expression?.GetCaption() + ")";
		}

		public override EntitySchemaQueryExpressionCollection GetArguments() {
			EntitySchemaQueryExpressionCollection arguments = base.GetArguments();
			arguments.Add(Expression);
			return arguments;
		}

		public override object Clone() {
			return new EntitySchemaDatePartQueryFunction(this);
		}

		#endregion

	}

	#endregion

}
