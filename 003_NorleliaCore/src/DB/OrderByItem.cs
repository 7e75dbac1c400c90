/*
 * Holds one sort key, made of an expression and a direction, plus a collection of such keys. A
 * flag records whether the nulls-position setting was ever assigned, so code in the same assembly
 * can tell an explicit false from one that was never set.
 */
using System;
using System.Collections.ObjectModel;
using Norlelia.Common;

namespace Norlelia.Core.DB
{
	#region Class: OrderByItem

	/// <summary>
	/// Sorting item.
	/// </summary>
	public class OrderByItem : ICloneable
	{

		private bool _isUseOrderNullsPositionChanged;

		private bool _useOrderNullsPosition;

		#region Constructors: Public

		public OrderByItem() {}

		public OrderByItem(QueryColumnExpression expression, OrderDirectionStrict direction) {
			Expression = expression;
			Direction = direction;
		}

		/// <summary>
		/// Copies Expression and Direction only. In the copy, UseOrderNullsPosition and its changed
		/// flag both start as false.
		/// </summary>
		public OrderByItem(OrderByItem source) {
			if (source.Expression != null) {
				Expression = new QueryColumnExpression(source.Expression);
			}
			Direction = source.Direction;
		}
		#endregion

		#region Properties: Public

		internal bool IsUseOrderNullsPositionChanged {
			get {
				return _isUseOrderNullsPositionChanged;
			}
		}

		public QueryColumnExpression Expression {
			get;
			set;
		}

		public OrderDirectionStrict Direction { get; set; }

		/// <summary>
		/// Any assignment marks the setting as changed, even false or the current value, and
		/// nothing here clears the flag again.
		/// </summary>
		public bool UseOrderNullsPosition {
			get => _useOrderNullsPosition;
			set {
				_useOrderNullsPosition = value;
				_isUseOrderNullsPositionChanged = true;
			}
		}

		#endregion

		#region Methods: Public

		public object Clone() {
			return new OrderByItem(this);
		}

		#endregion

	}

	#endregion

	#region Class: OrderByItemCollection

	/// <summary>
	/// Collection of sorting entities.
	/// </summary>
	public class OrderByItemCollection : Collection<OrderByItem>, ICloneable
	{

		#region Constructors: Public

		public OrderByItemCollection() {}

		/// <summary>
		/// Each item goes through the OrderByItem copy constructor, so the copies lose their
		/// nulls-position settings.
		/// </summary>
		public OrderByItemCollection(OrderByItemCollection source) {
			foreach (var orderByItem in source) {
				Add(new OrderByItem(orderByItem));
			}
		}

		#endregion

		#region Methods: Public

		public object Clone() {
			return new OrderByItemCollection(this);
		}

		#endregion

	}

	#endregion
}
