namespace Norlelia.Core.Entities
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Linq.Expressions;
	using System.Reflection;

	#region Class: BackReferencePropertyAccessorBuilder

	/// <summary>
	/// Rewrites "parent.Children.Any(child => condition)" of a LINQ entity query into the condition
	/// on the back reference path "[ChildSchema:ParentSchema:Id].Column": each access to the child
	/// becomes a call of <see cref="GetBackRefProperty{TEntity}"/>, which the column path builder
	/// turns into that path.
	/// </summary>
	internal class BackReferencePropertyAccessorBuilder : ExpressionVisitor
	{

		#region Fields: Private

		private static readonly MethodInfo _getBackRefPropertyMethod =
			typeof(BackReferencePropertyAccessorBuilder).GetMethod(nameof(GetBackRefProperty));

		private ParameterExpression _childParameter;
		private Expression _childAccessor;

		#endregion

		#region Methods: Protected

		protected override Expression VisitParameter(ParameterExpression node) {
			return node == _childParameter ? _childAccessor : base.VisitParameter(node);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Stands for the child record of a back reference in expression trees; it is never called.
		/// </summary>
		public static TEntity GetBackRefProperty<TEntity>(string pathItem, string schemaName, string contextColumnName,
				object source) {
			throw new NotSupportedException(nameof(GetBackRefProperty));
		}

		/// <summary>
		/// Returns the condition of the Any call with its child parameter replaced by the back
		/// reference accessor.
		/// </summary>
		/// <param name="method">Call of Any: the collection member of the parent and the predicate.</param>
		public Expression Build(MethodCallExpression method) {
			var collection = (MemberExpression)EntityQueryBaseBlockBuilder.SkipQuotes(method.Arguments[0]);
			var predicate = (LambdaExpression)EntityQueryBaseBlockBuilder.SkipQuotes(method.Arguments[1]);
			Type childType = predicate.Parameters[0].Type;
			Type parentType = collection.Expression.Type;
			_childParameter = predicate.Parameters[0];
			_childAccessor = Expression.Call(_getBackRefPropertyMethod.MakeGenericMethod(childType),
				Expression.Constant(childType.Name), Expression.Constant(parentType.Name), Expression.Constant("Id"),
				Expression.Convert(collection.Expression, typeof(object)));
			return Visit(predicate.Body);
		}

		#endregion

	}

	#endregion

}
