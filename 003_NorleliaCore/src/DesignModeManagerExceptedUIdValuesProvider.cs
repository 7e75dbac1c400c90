namespace Norlelia.Core
{
	using System;
	using System.Collections.Generic;

	#region Class: DesignModeManagerExceptedUIdValuesProvider

	/// <summary>
	/// Provides the identifiers of the items of a manager, except the item being designed.
	/// </summary>
	public abstract class DesignModeManagerExceptedUIdValuesProvider : DesignModeManagerUIdValuesProvider
	{

		#region Constants: Public

		/// <summary>
		/// Name of the parameter that holds the excluded identifier.
		/// </summary>
		public const string ExcludedUIdParameterName = "ExcludedUId";

		#endregion

		#region Methods: Public

		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject,
				string propertyName, Type valueType, string value) {
			Dictionary<string, string> filters = base.GetFilters(userConnection, sourceObject, propertyName, valueType,
				value);
			if (!filters.ContainsKey(ExcludedUIdParameterName)) {
				var designItem = sourceObject as IDesignItem;
				if (designItem != null) {
					filters[ExcludedUIdParameterName] = designItem.UId.ToString();
				}
			}
			return filters;
		}

		#endregion

	}

	#endregion

}
