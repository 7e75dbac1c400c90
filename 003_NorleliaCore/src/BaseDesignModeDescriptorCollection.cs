namespace Norlelia.Core
{
	using System;
	using System.Collections.ObjectModel;
	using System.Linq;
	using Norlelia.Common;

	#region Class: BaseDesignModeDescriptorCollection

	/// <summary>
	/// Collection of designer descriptors, looked up by name.
	/// </summary>
	/// <typeparam name="T">Descriptor type.</typeparam>
	public class BaseDesignModeDescriptorCollection<T> : Collection<T> where T : BaseDesignModeDescriptor
	{

		#region Fields: Protected

		/// <summary>
		/// Resource item name of the message reported when a descriptor is not found by name.
		/// </summary>
		protected string _notFoundByNameResourceItemName = "Common.Exception.ItemByNameNotFound";

		#endregion

		#region Methods: Public

		/// <summary>
		/// Finds a descriptor by name; returns null if there is none.
		/// </summary>
		public T FindByName(string name) {
			foreach (T item in this) {
				if (string.Equals(item.Name, name, StringComparison.Ordinal)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Gets a descriptor by name; throws <see cref="ItemNotFoundException"/> if there is none.
		/// </summary>
		public T GetByName(string name) {
			T item = FindByName(name);
			if (item != null) {
				return item;
			}
			throw new ItemNotFoundException(new LocalizableString("Norlelia.Core", _notFoundByNameResourceItemName),
				name);
		}

		/// <summary>
		/// Finds the first descriptor that matches the predicate.
		/// </summary>
		public T Find(Predicate<T> match) {
			foreach (T item in this) {
				if (match(item)) {
					return item;
				}
			}
			return null;
		}

		/// <summary>
		/// Whether the collection holds a descriptor with the given name.
		/// </summary>
		public bool ContainsName(string name) {
			return FindByName(name) != null;
		}

		/// <summary>
		/// Orders the descriptors by position, keeping the order of equal positions.
		/// </summary>
		public void SortByPosition() {
			T[] items = this.OrderBy(item => item.Position).ToArray();
			Clear();
			foreach (T item in items) {
				Add(item);
			}
		}

		#endregion

	}

	#endregion

}
