/*
 * Measures the text length of one argument in an entity schema query. The Expression supplies the
 * joins, the alias and the caption. At build time it becomes the input of a LengthQueryFunction,
 * whose result is typed Integer.
 */
namespace Norlelia.Core.Entities
{
	using System.Collections.ObjectModel;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaLengthQueryFunction

	/// <summary>
	/// Length of the text of its argument.
	/// </summary>
	public class EntitySchemaLengthQueryFunction : EntitySchemaQueryFunction
	{

		#region Constructors: Public

		public EntitySchemaLengthQueryFunction(EntitySchemaQuery parentQuery) : base(parentQuery) {
		}

		/// <summary>
		/// Here the expression comes first and parentQuery second.
		/// </summary>
		public EntitySchemaLengthQueryFunction(EntitySchemaQueryExpression expression, EntitySchemaQuery parentQuery)
				: base(parentQuery) {
			Expression = expression;
		}

		public EntitySchemaLengthQueryFunction(EntitySchemaLengthQueryFunction source) : base(source) {
			// A null source argument stays null instead of being wrapped.
			Expression = source.Expression == null ? null : new EntitySchemaQueryExpression(source.Expression);
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Argument of the function.
		/// </summary>
		public EntitySchemaQueryExpression Expression { get; set; }

		public override string QueryAlias {
			get {
				// For example, an argument aliased Title gives "LengthTitle", and a null argument
				// gives "Length".
				return "Length" + Expression?.QueryColumnAlias;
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
			// Expression must be set; its query column expression is the function's only input.
			return new QueryColumnExpression(new LengthQueryFunction(Expression.CreateQueryColumnExpression(dbSecurityEngine)));
		}

		public override DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			return dataValueTypeManager.GetInstanceByName("Integer");
		}

		public override bool GetIsSupportedDataValueType(DataValueType dataValueType) {
			// Any TextDataValueType, including derived types, is accepted; every other type is
			// refused.
			return dataValueType is TextDataValueType;
		}

		public override string GetCaption() {
			return "Length(" + Expression?.GetCaption() + ")";
		}

		public override EntitySchemaQueryExpressionCollection GetArguments() {
			EntitySchemaQueryExpressionCollection arguments = base.GetArguments();
			// The single Expression follows the base arguments.
			arguments.Add(Expression);
			return arguments;
		}

		public override object Clone() {
			return new EntitySchemaLengthQueryFunction(this);
		}

		#endregion

	}

	#endregion

}
