namespace Norlelia.Core.Packages
{
	using System;

	/// <summary>
	/// Represents event <see cref="ItemValidationEventArgs"/> types.
	/// </summary>
	public class ItemTypeValidationEventArgs : EventArgs {

		/// <summary>
		///  Create new instance of <see cref="ItemTypeValidationEventArgs"/>.
		/// </summary>
		/// <param name="itemType">Instance <see cref="PackageStorageObjectType"/>.</param>
		public ItemTypeValidationEventArgs(PackageStorageObjectType itemType) {
			// Item type is set once here; the private setter keeps it fixed for every handler of
			// the event.
			ItemType = itemType;
		}

		/// <summary>
		/// Gets or sets instance <see cref="PackageStorageObjectType"/>.
		/// </summary>
		public PackageStorageObjectType ItemType {
			get;
			private set;
		}
	}

	/// <summary>
	/// Represents event <see cref="ItemValidationEventArgs"/> data.
	/// </summary>
	public class ItemValidationEventArgs : EventArgs {

		/// <summary>
		///  Create new instance of <see cref="ItemValidationEventArgs"/>.
		/// </summary>
		/// <param name="item">Instance <see cref="Descriptor"/>.</param>
		public ItemValidationEventArgs(Descriptor item) {
			// The descriptor is fixed at construction and not null-checked, so handlers must allow
			// for null.
			Item = item;
		}
		/// <summary>
		/// Gets or sets instance <see cref="Descriptor"/>.
		/// </summary>
		public Descriptor Item {
			get;
			private set;
		}
	}

}
