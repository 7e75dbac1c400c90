namespace Norlelia.Core
{
	using System;
	using System.Collections.ObjectModel;
	using Norlelia.Common;

	#region Class: LocalizableValueCollection

	/// <summary>
	/// Collection of the localizable values (strings, images) of a schema.
	/// </summary>
	public class LocalizableValueCollection : Collection<LocalizableValue>
	{

		#region Methods: Public

		/// <summary>
		/// Finds the value bound to the resource item of the given name; returns null if there is none.
		/// </summary>
		public LocalizableValue FindByItemName(string resourceItemName) {
			foreach (LocalizableValue value in this) {
				if (value != null && string.Equals(value.ResourceItemName, resourceItemName, StringComparison.Ordinal)) {
					return value;
				}
			}
			return null;
		}

		#endregion

	}

	#endregion

}
