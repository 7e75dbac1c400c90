/*
 * Turns a Select lambda into column projections and a compiled projector. VisitMember pushes each
 * member of a chain such as e.Owner.Name, outermost first, and walks inward. When the chain
 * reaches the lambda parameter, VisitParameter pops innermost-first, descends the shared
 * RootVisitor.ColumnProjections tree, and records the final member as a column.
 */
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Norlelia.Core.Entities
{
	using System;

	internal class EntityQuerySelectBlockBuilder : EntityQueryBaseBlockBuilder
	{
		private readonly Stack<MemberExpression> _columnParts = new Stack<MemberExpression>();

		public EntityQuerySelectBlockBuilder(EntityQueryProvider rootVisitor) : base(rootVisitor) {
		}

		protected override Expression VisitMember(MemberExpression node) {
			int depth = _columnParts.Count;
			_columnParts.Push(node);
			Visit(node.Expression);
			// Drops entries left over when a chain did not end at a parameter, for example one
			// rooted in a constant, so they cannot attach to the next member chain.
			while (_columnParts.Count > depth) {
				_columnParts.Pop();
			}
			return node;
		}

		protected override Expression VisitParameter(ParameterExpression node) {
			if (_columnParts.Count > 0) {
				ColumnProjection currentProjection = RootVisitor.ColumnProjections;
				MemberExpression memberExpression = null;
				while (_columnParts.Count > 0) {
					memberExpression = _columnParts.Pop();
					// For e.Owner.Name: popping Owner creates or finds the "Owner" lookup. Popping
					// Name returns null because it is not an entity, so the node stays at "Owner".
					currentProjection =
						currentProjection.FindLookupColumn(memberExpression) ?? currentProjection;
				}
				// A chain ending in an entity, such as e.Owner, adds no column, so the lookup node
				// later expands to all its usable schema columns.
				if (!EntityQueryUtilities.IsEntityType(memberExpression.Type)) {
					string memberExpressionName = memberExpression.Member.Name;
					EntitySchemaColumnCollection columnCollection =
						RootVisitor.EntitySchemaQuery.RootSchema.Columns;
					// Names missing from the root schema are tried as column-value names and
					// mapped back to the owning column's name.
					if (columnCollection.FindByName(memberExpressionName) == null) {
						EntitySchemaColumn entitySchemaColumn =
							columnCollection.FindByColumnValueName(memberExpressionName);
						if (entitySchemaColumn != null) {
							memberExpressionName = entitySchemaColumn.Name;
						}
					}
					currentProjection.AddColumn(memberExpressionName);
				}
			}
			return node;
		}

		public override Expression BuildBlock(MethodCallExpression node) {
			// The source is visited first, so the root query exists before the selector adds
			// projections.
			RootVisitor.Visit(node.Arguments[0]);
			var lambda = (LambdaExpression)SkipQuotes(node.Arguments[1]);
			Expression body = Visit(lambda.Body);
			lambda = Expression.Lambda(body, lambda.Parameters);
			// Wraps the typed selector as entity => selector((T)entity), so the compiled Projector
			// accepts plain Entity instances.
			ParameterExpression parameterExpression = Expression.Parameter(typeof(Entity), "entity");
			lambda = Expression.Lambda(
				Expression.Invoke(lambda,
					Expression.Convert(parameterExpression, lambda.Parameters[0].Type)),
				parameterExpression);
			RootVisitor.Projector = lambda.Compile();
			return node;
		}
	}
}
