namespace Norlelia.Core
{
	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#region Class: ResourceManagerCollection

	/// <summary>
	/// Collection of resource managers, looked up by their base name.
	/// </summary>
	public class ResourceManagerCollection : Collection<IResourceManager>
	{

		#region Fields: Private

		private readonly object _lockObject = new object();

		#endregion

		#region Methods: Protected

		protected override void InsertItem(int index, IResourceManager item) {
			ValidateUtilities.CheckArgumentNull(item, "item");
			lock (_lockObject) {
				base.InsertItem(index, item);
			}
		}

		protected override void RemoveItem(int index) {
			lock (_lockObject) {
				base.RemoveItem(index);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Finds the resource manager with the given base name; returns null if there is none.
		/// </summary>
		public IResourceManager FindByName(string name) {
			lock (_lockObject) {
				foreach (IResourceManager manager in this) {
					if (string.Equals(manager.BaseName, name, StringComparison.Ordinal)) {
						return manager;
					}
				}
				return null;
			}
		}

		/// <summary>
		/// Removes the resource manager with the given base name. Returns whether one was removed.
		/// </summary>
		public bool Remove(string name) {
			lock (_lockObject) {
				IResourceManager manager = FindByName(name);
				return manager != null && Remove(manager);
			}
		}

		#endregion

	}

	#endregion

}
