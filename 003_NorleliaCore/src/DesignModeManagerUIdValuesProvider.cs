/*
 * Converts a designer property that holds a manager item identifier into a stored value with
 * display text and back, and supplies the service method and manager name a client uses to list
 * candidate values. Subclasses give the manager through GetValuesManager, which SerializeValue and
 * GetFilters call each time they run.
 */
namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;

	#region Class: DesignModeManagerUIdValuesProvider

	/// <summary>
	/// Provides the identifiers of the items of a manager as the values of a designer property.
	/// </summary>
	public abstract class DesignModeManagerUIdValuesProvider : WebServiceDesignModeValuesProvider
	{

		#region Constants: Public

		/// <summary>
		/// Name of the parameter that holds the name of the manager.
		/// </summary>
		public const string ManagerNameParameterName = "ManagerName";

		#endregion

		#region Properties: Public

		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetManagerDataProviderValues";
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Returns the manager whose items are the values.
		/// </summary>
		protected abstract IManager GetValuesManager(UserConnection userConnection, object sourceObject);

		#endregion

		#region Methods: Public

		/// <summary>
		/// The value always passes through unchanged; only the display text is looked up. It stays
		/// empty for null, non-Guid text or Guid.Empty, and when the manager or the item is not
		/// found.
		/// </summary>
		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				object designValue, out object value, out string displayValue) {
			value = designValue;
			displayValue = string.Empty;
			if (designValue == null) {
				return;
			}
			Guid uid;
			if (!Guid.TryParse(designValue.ToString(), out uid) || uid == Guid.Empty) {
				return;
			}
			IManager manager = GetValuesManager(userConnection, sourceObject);
			IManagerItem item = manager == null ? null : manager.FindItemByUId(uid);
			if (item != null) {
				displayValue = item.Name;
			}
		}

		/// <summary>
		/// Empty text gives Guid.Empty; any other text must be a Guid, or the Guid constructor
		/// throws FormatException.
		/// </summary>
		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				string designValue) {
			if (string.IsNullOrEmpty(designValue)) {
				return Guid.Empty;
			}
			return new Guid(designValue);
		}

		/// <summary>
		/// Returns the ExtraParameters dictionary itself, with the manager name added when a
		/// manager is found.
		/// </summary>
		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject,
				string propertyName, Type valueType, string value) {
			IManager manager = GetValuesManager(userConnection, sourceObject);
			if (manager != null) {
				ExtraParameters[ManagerNameParameterName] = manager.Name;
			}
			return ExtraParameters;
		}

		#endregion

	}

	#endregion

}
