/*
 * Wraps one argument expression of an entity schema query in an upper-case function. The alias and
 * caption are built from the argument's alias and caption, and the argument's expressions that use
 * joins are added to the caller's collection. CreateQueryColumnExpression builds the argument's
 * database column and wraps it in UpperQueryFunction. The result has the argument's data value
 * type, and only text types are accepted. Cloning copies the argument expression so the clone and
 * its source can be changed apart.
 */
namespace Norlelia.Core.Entities
{
	using System.Collections.ObjectModel;
	using Norlelia.Core.DB;

	#region Class: EntitySchemaUpperQueryFunction

	/// <summary>
	/// Upper case text of its argument.
	/// </summary>
	public class EntitySchemaUpperQueryFunction : EntitySchemaQueryFunction
	{

		#region Constructors: Public

		public EntitySchemaUpperQueryFunction(EntitySchemaQuery parentQuery) : base(parentQuery) {
		}

		public EntitySchemaUpperQueryFunction(EntitySchemaQueryExpression expression, EntitySchemaQuery parentQuery)
				: base(parentQuery) {
			Expression = expression;
		}

		public EntitySchemaUpperQueryFunction(EntitySchemaUpperQueryFunction source) : base(source) {
			// A null argument stays null in the copy; otherwise a new expression is built from the
			// source one.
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
				// With no argument the alias is just "Upper"; an argument aliased Code gives
				// "UpperCode".
				return "Upper" + Expression?.QueryColumnAlias;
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
			// Expression must be set here, as it is dereferenced without a null check.
			return new QueryColumnExpression(new UpperQueryFunction(Expression.CreateQueryColumnExpression(dbSecurityEngine)));
		}

		public override DataValueType GetResultDataValueType(DataValueTypeManager dataValueTypeManager) {
			return Expression.GetResultDataValueType(dataValueTypeManager);
		}

		public override bool GetIsSupportedDataValueType(DataValueType dataValueType) {
			return dataValueType is TextDataValueType;
		}

		public override string GetCaption() {
			return "Upper(" + Expression?.GetCaption() + ")";
		}

		public override EntitySchemaQueryExpressionCollection GetArguments() {
			EntitySchemaQueryExpressionCollection arguments = base.GetArguments();
			arguments.Add(Expression);
			return arguments;
		}

		public override object Clone() {
			return new EntitySchemaUpperQueryFunction(this);
		}

		#endregion

	}

	#endregion

}
