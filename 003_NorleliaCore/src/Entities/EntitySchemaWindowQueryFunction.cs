/*
 * Wraps an inner expression, expected to be an aggregation, in a window function so the aggregate
 * over the result rows appears on each row. The alias, caption, arguments and joined expressions
 * all come from the inner expression. CreateQueryColumnExpression builds the inner expression's
 * database column and wraps it in WindowQueryFunction, and the result type is the inner
 * expression's type. Whether a data value type is supported is left to the inner function.
 */
namespace Norlelia.Core.Entities
{
	using System.Collections.ObjectModel;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaWindowQueryFunction

	/// <summary>
	/// Its argument (an aggregation) taken over all rows of the result and given on each row.
	/// </summary>
	public class EntitySchemaWindowQueryFunction : EntitySchemaQueryFunction
	{

		#region Constructors: Public

		public EntitySchemaWindowQueryFunction(EntitySchemaQueryExpression innerExpression, EntitySchemaQuery parentQuery)
				: base(parentQuery) {
			InnerExpression = innerExpression;
		}

		public EntitySchemaWindowQueryFunction(EntitySchemaWindowQueryFunction source) : base(source) {
			// The copy gets its own inner expression built from the source's, so changing one does
			// not change the other.
			InnerExpression = new EntitySchemaQueryExpression(source.InnerExpression);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Argument of the function.
		/// </summary>
		public EntitySchemaQueryExpression InnerExpression { get; set; }

		public override string QueryAlias {
			get {
				// An inner expression aliased Amount gives the alias "WindowAmount".
				return "Window" + InnerExpression?.QueryColumnAlias;
			}
		}

		#endregion

		#region Methods: Internal

		internal override void AddUsingJoinedExpressions(Collection<EntitySchemaQueryExpression> expressions) {
			InnerExpression?.AddUsingJoinedExpressions(expressions);
		}

		#endregion

		#region Methods: Public

		public override QueryColumnExpression CreateQueryColumnExpression(DBSecurityEngine dbSecurityEngine) {
			return new QueryColumnExpression(new WindowQueryFunction(
				InnerExpression.CreateQueryColumnExpression(dbSecurityEngine)));
		}

		public override DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			return InnerExpression.GetResultDataValueType(dataValueTypeManager);
		}

		/// <summary>
		/// True when the argument is an aggregation that supports the type.
		/// </summary>
		public override bool GetIsSupportedDataValueType(DataValueType dataValueType) {
			// If the inner expression's Function is null or not an EntitySchemaQueryFunction, the
			// pattern match fails and false is returned for every type.
			return InnerExpression.Function is EntitySchemaQueryFunction function
				&& function.GetIsSupportedDataValueType(dataValueType);
		}

		public override string GetCaption() {
			return "Window(" + InnerExpression?.GetCaption() + ")";
		}

		public override EntitySchemaQueryExpressionCollection GetArguments() {
			EntitySchemaQueryExpressionCollection arguments = base.GetArguments();
			arguments.Add(InnerExpression);
			return arguments;
		}

		public override object Clone() {
			return new EntitySchemaWindowQueryFunction(this);
		}

		#endregion

	}

	#endregion

}
