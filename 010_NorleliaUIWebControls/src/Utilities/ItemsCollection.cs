namespace Norlelia.UI.WebControls.Utilities
{
	#region Using Directives

	using System;
	using System.Collections.ObjectModel;

	#endregion

	#region Class: ItemsCollection

	/// <summary>
	/// A collection of the items of a control that tells its owner each item added, inserted
	/// or removed, so that the owner keeps its child controls in step.
	/// </summary>
	/// <typeparam name="T">Type of the items.</typeparam>
	public class ItemsCollection<T> : Collection<T>
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets the single-item mode of the owner control, which the owner passes on to
		/// its collection.
		/// </summary>
		public bool SingleItemMode { get; set; }

		#endregion

		#region Events: Public

		/// <summary>
		/// Occurs after an item is added to the end of the collection.
		/// </summary>
		public event Action<T> AfterItemAdd;

		/// <summary>
		/// Occurs after an item is inserted at an index other than the end.
		/// </summary>
		public event Action<int, T> AfterItemInsert;

		/// <summary>
		/// Occurs after an item is removed.
		/// </summary>
		public event Action<T> AfterItemRemove;

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, T item) {
			bool isAdd = index == Count;
			base.InsertItem(index, item);
			if (isAdd) {
				AfterItemAdd?.Invoke(item);
			} else {
				AfterItemInsert?.Invoke(index, item);
			}
		}

		protected override void RemoveItem(int index) {
			T item = this[index];
			base.RemoveItem(index);
			AfterItemRemove?.Invoke(item);
		}

		protected override void SetItem(int index, T item) {
			T oldItem = this[index];
			base.SetItem(index, item);
			AfterItemRemove?.Invoke(oldItem);
			AfterItemInsert?.Invoke(index, item);
		}

		protected override void ClearItems() {
			T[] items = new T[Count];
			CopyTo(items, 0);
			base.ClearItems();
			foreach (T item in items) {
				AfterItemRemove?.Invoke(item);
			}
		}

		#endregion
	}

	#endregion
}
