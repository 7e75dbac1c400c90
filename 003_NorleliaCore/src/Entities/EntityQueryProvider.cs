/*
 * Turns a LINQ expression tree over entity queries into one EntitySchemaQuery by visiting it from
 * the outermost call inward. Build clears the provider's state, then visits the tree. The root
 * IEntityQuery constant creates an empty query and a projection of the root schema. Where and
 * Select go to block builders that get this provider. OrderBy, ThenBy, Skip and Take write to the
 * query directly. The projection's columns are added last, and Execute passes the Projector left
 * by the visit to the resulting enumerable. Because one provider is shared by all queries derived
 * from the same root, each Build resets the state first.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using Norlelia.Common;

	#region Class: EntityQueryProvider

	/// <summary>
	/// LINQ provider of entity queries: turns Where, Select, OrderBy, Skip and Take of an
	/// <see cref="IEntityQuery"/> into an <see cref="EntitySchemaQuery"/> and reads its entities.
	/// </summary>
	public class EntityQueryProvider : ExpressionVisitor, IQueryProvider
	{

		#region Fields: Private

		private readonly ColumnPathBuilder _columnPathBuilder = new ColumnPathBuilder();

		#endregion

		#region Constructors: Public

		public EntityQueryProvider(UserConnection userConnection) {
			UserConnection = userConnection;
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Columns named by the Select lambda.
		/// </summary>
		internal ColumnProjection ColumnProjections { get; private set; }

		/// <summary>
		/// Compiled Select lambda that takes an entity; null when the query selects whole entities.
		/// </summary>
		internal Delegate Projector { get; set; }

		#endregion

		#region Properties: Public

		public UserConnection UserConnection { get; }

		/// <summary>
		/// Query being built.
		/// </summary>
		public EntitySchemaQuery EntitySchemaQuery { get; private set; }

		#endregion

		#region Methods: Private

		private void AddOrder(MethodCallExpression node, OrderDirection direction) {
			// The inner source must be visited first, since EntitySchemaQuery stays null until the
			// root constant is reached.
			Visit(node.Arguments[0]);
			var lambda = (LambdaExpression)EntityQueryBaseBlockBuilder.SkipQuotes(node.Arguments[1]);
			string path = _columnPathBuilder.Build(lambda.Body);
			// A path already selected or ordered is reused, so each path is added only once.
			EntitySchemaQueryColumn column = EntitySchemaQuery.Columns.FirstOrDefault(item => item.Path == path)
				?? EntitySchemaQuery.AddColumn(path);
			// This counts the columns already ordered. For OrderBy(a).ThenBy(b), a gets position 0
			// and b gets position 1.
			column.OrderPosition = EntitySchemaQuery.Columns.Count(item => item.OrderDirection != OrderDirection.None);
			column.OrderDirection = direction;
		}

		private static int GetConstantValue(Expression expression) {
			// Skip and Take arguments must be int constants; anything else fails the casts.
			return (int)((ConstantExpression)EntityQueryBaseBlockBuilder.SkipQuotes(expression)).Value;
		}

		private EntitySchemaQuery Build(Expression expression) {
			// The state is cleared so that a reused provider does not carry over columns or a
			// projector from an earlier expression.
			EntitySchemaQuery = null;
			ColumnProjections = null;
			Projector = null;
			Visit(expression);
			// This relies on the visit having set ColumnProjections, either from the root constant
			// or from Select.
			foreach (string column in ColumnProjections.GetColumns(UserConnection)) {
				if (!EntitySchemaQuery.Columns.ExistsByPath(column)) {
					EntitySchemaQuery.AddColumn(column);
				}
			}
			return EntitySchemaQuery;
		}

		#endregion

		#region Methods: Protected

		protected override Expression VisitConstant(ConstantExpression node) {
			var entityQuery = node.Value as IEntityQuery;
			// Only the first query constant reached starts the query; later ones leave it
			// unchanged.
			if (entityQuery != null && EntitySchemaQuery == null) {
				EntitySchemaQuery = entityQuery.CreateEmptyEntitySchemaQuery();
				ColumnProjections = new ColumnProjection(null, EntitySchemaQuery.RootSchema.Name);
			}
			return node;
		}

		protected override Expression VisitMethodCall(MethodCallExpression node) {
			switch (node.Method.Name) {
				case "Where":
					return new EntityQueryWhereBlockBuilder(this).BuildBlock(node);
				case "Select":
					// Keeps the projection set by the root constant when there is one.
					ColumnProjections = ColumnProjections ?? new ColumnProjection(null, null);
					return new EntityQuerySelectBlockBuilder(this).BuildBlock(node);
				case "OrderBy":
				case "ThenBy":
					AddOrder(node, OrderDirection.Ascending);
					return node;
				case "OrderByDescending":
				case "ThenByDescending":
					AddOrder(node, OrderDirection.Descending);
					return node;
				case "Take":
					Visit(node.Arguments[0]);
					// For Skip(20).Take(10), Take first visits Skip, which sets offset 20, and
					// then sets row count 10.
					EntitySchemaQuery.RowCount = GetConstantValue(node.Arguments[1]);
					return node;
				case "Skip":
					Visit(node.Arguments[0]);
					EntitySchemaQuery.RowsOffset = GetConstantValue(node.Arguments[1]);
					return node;
				default:
					// Any other operator, such as Count or First, throws NotSupportedException.
					throw new NotSupportedException(node.Method.Name);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the entity schema query of the LINQ expression.
		/// </summary>
		public EntitySchemaQuery BuildEntitySchemaQuery(Expression expression) {
			return Build(expression);
		}

		public IQueryable CreateQuery(Expression expression) {
			// When the expression type has no generic argument, the element type falls back to
			// Entity.
			Type elementType = expression.Type.GetGenericArguments().FirstOrDefault() ?? typeof(Entity);
			return GenericFactory.CreateEntityQuery(UserConnection, elementType, this, expression);
		}

		public IQueryable<TElement> CreateQuery<TElement>(Expression expression) {
			return (IQueryable<TElement>)GenericFactory.CreateEntityQuery(UserConnection, typeof(TElement), this,
				expression);
		}

		/// <summary>
		/// Reads the entities of the expression; with a Select lambda each entity is projected.
		/// </summary>
		public object Execute(Expression expression) {
			EntitySchemaQuery esq = Build(expression);
			EntityCollection entities = esq.GetEntityCollection(UserConnection);
			Type elementType = expression.Type.IsGenericType
				? expression.Type.GetGenericArguments()[0]
				: typeof(Entity);
			// Projector was set during Build; null means each entity is yielded as it is.
			return GenericFactory.CreateEntityEnumerable(elementType, entities, Projector);
		}

		public TResult Execute<TResult>(Expression expression) {
			// TResult must be a type the returned entity enumerable can be cast to.
			return (TResult)Execute(expression);
		}

		#endregion

	}

	#endregion

}
