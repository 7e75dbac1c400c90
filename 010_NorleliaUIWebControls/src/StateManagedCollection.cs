namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Web.UI;

	#endregion

	#region Class: StateManagedCollection

	/// <summary>
	/// A collection of state-managed items of a control. The items get the owner of the
	/// collection as their owner, and their view state is saved and loaded with the collection.
	/// </summary>
	/// <typeparam name="T">Type of the items.</typeparam>
	public class StateManagedCollection<T> : IEnumerable<T>, IStateManager where T : StateManagedItem
	{
		#region Fields: Private

		private readonly List<T> _items = new List<T>();
		private Control _owner;
		private bool _isTrackingViewState;

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the control that owns the collection and its items.
		/// </summary>
		public Control Owner {
			get {
				return _owner;
			}
			set {
				_owner = value;
				foreach (T item in _items) {
					((IStateManagedItem)item).Owner = value;
				}
			}
		}

		public int Count {
			get {
				return _items.Count;
			}
		}

		public T this[int index] {
			get {
				return _items[index];
			}
		}

		public bool IsTrackingViewState {
			get {
				return _isTrackingViewState;
			}
		}

		#endregion

		#region Methods: Private

		private void Attach(T item) {
			if (_owner != null) {
				((IStateManagedItem)item).Owner = _owner;
			}
			if (_isTrackingViewState) {
				item.TrackViewState();
			}
		}

		#endregion

		#region Methods: Public

		public virtual void Add(T item) {
			Attach(item);
			_items.Add(item);
		}

		public virtual void Insert(int index, T item) {
			Attach(item);
			_items.Insert(index, item);
		}

		public virtual bool Remove(T item) {
			return _items.Remove(item);
		}

		public virtual void Clear() {
			_items.Clear();
		}

		public bool Contains(T item) {
			return _items.Contains(item);
		}

		public int IndexOf(T item) {
			return _items.IndexOf(item);
		}

		public IEnumerator<T> GetEnumerator() {
			return _items.GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator() {
			return GetEnumerator();
		}

		/// <summary>
		/// Loads the view state of the items, saved by <see cref="SaveViewState"/> in item order.
		/// </summary>
		public void LoadViewState(object state) {
			var itemStates = state as object[];
			if (itemStates == null) {
				return;
			}
			for (int i = 0; i < itemStates.Length && i < _items.Count; i++) {
				if (itemStates[i] != null) {
					_items[i].LoadViewState(itemStates[i]);
				}
			}
		}

		/// <summary>
		/// Saves the view state of the items in item order; null when no item has state.
		/// </summary>
		public object SaveViewState() {
			var itemStates = new object[_items.Count];
			bool hasState = false;
			for (int i = 0; i < _items.Count; i++) {
				itemStates[i] = _items[i].SaveViewState();
				hasState |= itemStates[i] != null;
			}
			return hasState ? itemStates : null;
		}

		public void TrackViewState() {
			_isTrackingViewState = true;
			foreach (T item in _items) {
				item.TrackViewState();
			}
		}

		#endregion
	}

	#endregion
}
