/*
 * Sends one JSON difference item to the subclass step for its operation: Apply checks both
 * arguments, stores the item in DifferenceItem, then calls one abstract method with the metadata
 * object.
 */
namespace Norlelia.Common
{
	using Newtonsoft.Json.Linq;

	#region Class: BaseJsonDataDifferenceApplier

	/// <summary>
	/// Applies one difference item to JSON metadata by its operation.
	/// </summary>
	public abstract class BaseJsonDataDifferenceApplier
	{

		#region Properties: Protected

		/// <summary>
		/// The item being applied.
		/// </summary>
		protected JsonDataDifferenceItem DifferenceItem { get; private set; }

		#endregion

		#region Methods: Protected

		protected abstract void ChangePropertyValue(JObject metaData);

		protected abstract void AddPropertyValue(JObject metaData);

		protected abstract void DeleteProperty(JObject metaData);

		protected abstract void ReorderArrayItems(JObject metaData);

		#endregion

		#region Methods: Public

		/// <summary>
		/// Applies <paramref name="differenceItem"/> to <paramref name="metaData"/>.
		/// </summary>
		public void Apply(JObject metaData, JsonDataDifferenceItem differenceItem) {
			ValidateUtilities.CheckArgumentNull(metaData, nameof(metaData));
			ValidateUtilities.CheckArgumentNull(differenceItem, nameof(differenceItem));
			// Set before the switch because the abstract methods receive only the metadata and
			// read the item from DifferenceItem; each call replaces the previous item.
			DifferenceItem = differenceItem;
			// An operation outside these four cases matches no branch, so Apply returns without
			// calling any subclass method.
			switch (differenceItem.Operation) {
				case JsonDataDifferenceOperation.Change:
					ChangePropertyValue(metaData);
					break;
				case JsonDataDifferenceOperation.Add:
					AddPropertyValue(metaData);
					break;
				case JsonDataDifferenceOperation.Remove:
					DeleteProperty(metaData);
					break;
				case JsonDataDifferenceOperation.Reorder:
					ReorderArrayItems(metaData);
					break;
			}
		}

		#endregion

	}

	#endregion

}
