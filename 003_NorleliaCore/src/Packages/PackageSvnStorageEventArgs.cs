/*
 * Event arguments that carry a list of source control items.
 */
namespace Norlelia.Core.Packages
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Common;

	#endregion

	public class PackageSvnStorageEventArgs: EventArgs
	{
		#region Fields: Private

		private IList<ISourceControlItem> _items;

		#endregion

		#region Properties: Public

		public IList<ISourceControlItem> Items {
			// The getter creates an empty list on first access, and the setter rejects null.
			get { return _items ?? (_items = new List<ISourceControlItem>()); }
			set {
				if (value == null) {
					throw new ArgumentNullOrEmptyException("Items");
				}
				_items = value;
			}
		}

		#endregion

		#region Constructors: Public

		public PackageSvnStorageEventArgs() {
			
		}

		#endregion

	}
}
