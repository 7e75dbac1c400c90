/*
 * Narrows the base page-control lookup: it calls the service method
 * GetPageSchemaControlsExceptName and adds the edited control's own Name to the filters the base
 * builds.
 */
using System;
using System.Collections.Generic;
using Norlelia.Core.Store;
using Norlelia.Core;

namespace Norlelia.UI.WebControls
{

	public class PageSchemaControlExceptNameProvider : PageSchemaControlProvider
	{

		public override string DataGetMethod {
			get {
				return "GetPageSchemaControlsExceptName";
			}
		}

		public override Dictionary<string, string>	GetFilters(UserConnection userConnection, object sourceObject,
				string propertyName, Type valueType, string value) {
			var filters = base.GetFilters(userConnection, sourceObject, propertyName, valueType, value);
			// sourceObject must be a PageControl here, because the result of the as-cast is used
			// without a null check.
			filters.Add("Name", (sourceObject as PageControl).Name);
			return filters;
		}
	}

}
