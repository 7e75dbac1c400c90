/*
 * Builds a dotted column path such as "Contact.Account.Name" from a member-access expression by
 * walking it with an expression visitor. Members are pushed onto a stack while descending from the
 * outermost access toward the lambda parameter. When the parameter is reached, they are popped
 * innermost-first. Build clears this shared state before each walk.
 */
namespace Norlelia.Core.Entities
{
	using System.Collections.Generic;
	using System.Linq.Expressions;

	internal class ColumnPathBuilder : ExpressionVisitor
	{
		/// <summary>
		/// Holds the members seen on the way down. The last one pushed is the one nearest the
		/// parameter, so popping yields source order: for p.A.B, B is pushed, then A, and popping
		/// gives "A.B".
		/// </summary>
		private readonly Stack<MemberExpression> _columnParts = new Stack<MemberExpression>();
		private string _currentColumnName;

		private void Reset() {
			_currentColumnName = null;
			_columnParts.Clear();
		}

		#region Methods: Protected

		protected override Expression VisitMember(MemberExpression node) {
			_columnParts.Push(node);
			Visit(node.Expression);
			return node;
		}

		protected override Expression VisitParameter(ParameterExpression node) {
			while (_columnParts.Count > 0) {
				MemberExpression columnPart = _columnParts.Pop();
				// A dot is added only between segments, so the first segment has no leading
				// separator.
				_currentColumnName += (string.IsNullOrEmpty(_currentColumnName) ? string.Empty : ".") +
					columnPart.Member.Name;
			}
			return node;
		}

		protected override Expression VisitMethodCall(MethodCallExpression node) {
			// All three arguments must be constant expressions, or the casts throw. The bracketed
			// segment goes at the current end of the path before the call's own operands are
			// visited by the base visitor.
			if (node.Method.Name == "GetBackRefProperty") {
				string pathItem = ((ConstantExpression)node.Arguments[0]).Value.ToString();
				string schemaName = ((ConstantExpression)node.Arguments[1]).Value.ToString();
				string contextColumnName = ((ConstantExpression)node.Arguments[2]).Value.ToString();
				_currentColumnName +=
					$"[{pathItem}:{schemaName}:{contextColumnName}]";
			}
			return base.VisitMethodCall(node);
		}

		#endregion

		#region Methods: Public

		public string Build(Expression expression) {
			Reset();
			Visit(expression);
			return _currentColumnName;
		}

		#endregion
	}
}
