/*
 * Serves schema names as designer property values: the stored value stays the name both ways,
 * while the display value becomes the caption of the manager item found by that name, when there
 * is one.
 */
namespace Norlelia.Core
{
	using System;

	#region Class: DesignModeSchemaManagerNameValuesProvider

	/// <summary>
	/// Provides the names of the schemas of a schema manager as the values of a designer property.
	/// </summary>
	public abstract class DesignModeSchemaManagerNameValuesProvider : DesignModeManagerUIdValuesProvider
	{

		#region Properties: Public

		public override string DataGetMethod {
			get {
				return "GetSchemaManagerNameDataProviderValues";
			}
		}

		#endregion

		#region Methods: Public

		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				object designValue, out object value, out string displayValue) {
			value = designValue;
			displayValue = designValue == null ? string.Empty : designValue.ToString();
			// An empty or null value skips the manager lookup and shows as empty text.
			if (string.IsNullOrEmpty(displayValue)) {
				return;
			}
			IManager manager = GetValuesManager(userConnection, sourceObject);
			// With no manager, no item of that name, or an item without a caption, the display
			// value stays the name itself.
			IManagerItem item = manager == null ? null : manager.FindItemByName(displayValue);
			if (item != null && item.Caption != null) {
				displayValue = item.Caption;
			}
		}

		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				string designValue) {
			return designValue;
		}

		#endregion

	}

	#endregion

}
