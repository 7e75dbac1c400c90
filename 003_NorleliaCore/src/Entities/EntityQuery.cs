/*
 * A LINQ queryable over entities whose root expression is a constant holding the query itself.
 * Operators applied to it go to the shared EntityQueryProvider, which returns new EntityQuery
 * objects that carry the composed expression and the same provider. Enumerating any of them hands
 * that expression to the provider, which builds an EntitySchemaQuery and reads the entities.
 */
namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;

	#region Class: EntityQuery

	/// <summary>
	/// LINQ query over the entities of the schema named as <typeparamref name="T"/>.
	/// </summary>
	public class EntityQuery<T> : IEntityQuery, IOrderedQueryable<T>
	{

		#region Fields: Private

		private readonly UserConnection _userConnection;
		private readonly EntityQueryProvider _provider;

		#endregion

		#region Constructors: Public

		public EntityQuery(UserConnection userConnection) {
			_userConnection = userConnection;
			_provider = new EntityQueryProvider(userConnection);
			// The provider's VisitConstant recognizes this constant as an IEntityQuery and starts
			// the EntitySchemaQuery from it.
			Expression = Expression.Constant(this);
		}

		public EntityQuery(UserConnection userConnection, IQueryProvider provider, Expression expression) {
			_userConnection = userConnection;
			// The provider must be an EntityQueryProvider; any other provider throws
			// InvalidCastException here.
			_provider = (EntityQueryProvider)provider;
			Expression = expression;
		}

		#endregion

		#region Properties: Public

		public Expression Expression { get; }

		public Type ElementType {
			get {
				return typeof(T);
			}
		}

		public IQueryProvider Provider {
			get {
				return _provider;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Creates a query over the schema named as the entity class, without columns.
		/// </summary>
		public EntitySchemaQuery CreateEmptyEntitySchemaQuery() {
			// The schema is found by the class name of T, so T must be named exactly as a schema
			// in the manager.
			return new EntitySchemaQuery(_userConnection.EntitySchemaManager, typeof(T).Name);
		}

		public EntitySchemaQuery BuildEntitySchemaQuery() {
			return _provider.BuildEntitySchemaQuery(Expression);
		}

		public IEnumerator<T> GetEnumerator() {
			// Each enumeration builds and runs the query again.
			return ((IEnumerable<T>)_provider.Execute(Expression)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		#endregion

	}

	#endregion

}
