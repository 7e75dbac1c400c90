namespace Norlelia.Core.Packages
{
	using System;
	using System.Collections.Generic;
	using System.Linq;

	#region Class: BuildSchedule

	/// <summary>
	/// Build items in the order they must be built: each after the items it depends on.
	/// </summary>
	/// <typeparam name="T">Build item.</typeparam>
	public class BuildSchedule<T> where T : IBuildItem
	{

		#region Fields: Private

		private readonly List<T> _items = new List<T>();

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Orders the items given; a dependency loop throws <see cref="InvalidOperationException"/>.
		/// </summary>
		public BuildSchedule(IEnumerable<T> items) {
			var pending = new HashSet<IBuildItem>();
			var done = new HashSet<IBuildItem>();
			foreach (T item in items) {
				Visit(item, pending, done);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Items in build order.
		/// </summary>
		public IEnumerable<T> Items {
			get {
				return _items;
			}
		}

		/// <summary>
		/// Items in build order that must be built.
		/// </summary>
		public IEnumerable<T> ItemsToBuild {
			get {
				return _items.Where(item => item.NeedBuild);
			}
		}

		#endregion

		#region Methods: Private

		private void Visit(IBuildItem item, HashSet<IBuildItem> pending, HashSet<IBuildItem> done) {
			if (done.Contains(item)) {
				return;
			}
			if (!pending.Add(item)) {
				throw new InvalidOperationException(string.Format("Build items depend on each other: {0}", item.ItemName));
			}
			foreach (IBuildItem dependency in item.DependsOn) {
				Visit(dependency, pending, done);
			}
			pending.Remove(item);
			done.Add(item);
			if (item is T typedItem) {
				_items.Add(typedItem);
			}
		}

		#endregion

	}

	#endregion
}
