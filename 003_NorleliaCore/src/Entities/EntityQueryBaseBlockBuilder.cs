/*
 * Base for visitors that each turn one query method call into an expression, sharing the provider
 * as root visitor.
 */
namespace Norlelia.Core.Entities
{
	using System.Linq.Expressions;

	internal abstract class EntityQueryBaseBlockBuilder : ExpressionVisitor
	{
		protected readonly EntityQueryProvider RootVisitor;
		public abstract Expression BuildBlock(MethodCallExpression node);

		public EntityQueryBaseBlockBuilder(EntityQueryProvider rootVisitor) {
			RootVisitor = rootVisitor;
		}

		#region Methods: Public

		/// <summary>
		/// Strips quote wrappers and then one lambda shell, so Quote(x =&gt; x.Name) becomes
		/// x.Name.
		/// </summary>
		public static Expression SkipRudimentExpression(Expression expression) {
			expression = SkipQuotes(expression);
			if (expression.NodeType == ExpressionType.Lambda) {
				expression = ((LambdaExpression)expression).Body;
			}
			return expression;
		}

		public static Expression SkipQuotes(Expression expression) {
			// Loops because quotes can be nested.
			while (expression.NodeType == ExpressionType.Quote) {
				expression = ((UnaryExpression)expression).Operand;
			}
			return expression;
		}

		#endregion
	}
}
