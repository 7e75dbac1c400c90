/*
 * Design-mode values provider that lets a property pick a page-schema control by name through
 * PageSchemaManagerService, method GetPageSchemaControls. SerializeValue resolves the stored name
 * against the edited schema, or against the parent schema of the edited control. It yields the
 * JSON-encoded name as the value and the plain name for display. DeserializeValue hands the design
 * string back unchanged.
 */
using System;
using System.Collections.Generic;
using Norlelia.Common.Json;
using Norlelia.Core;

namespace Norlelia.UI.WebControls
{

	public class PageSchemaControlProvider : WebServiceDesignModeValuesProvider
	{
		public override string DataService {
			get {
				return "Services/PageSchemaManagerService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetPageSchemaControls";
			}
		}

		/// <summary>
		/// An empty name gives null. A PageControl source is searched through its ParentSchema; any
		/// other source must itself be a PageSchema.
		/// </summary>
		private PageControl GetPageControl(object sourceObject, string name) {
			if (string.IsNullOrEmpty(name)) {
				return null;
			}
			if (!(sourceObject is PageControl)) {
				return (sourceObject as PageSchema).FindPageControlByName(name);
			}
			return ((sourceObject as PageControl).ParentSchema as PageSchema).FindPageControlByName(name);
		}
		
		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				object designValue, out object value, out string displayValue) {
			var pageControlName = designValue.ToString();
			var pageControl = GetPageControl(sourceObject, pageControlName);
			// An empty name or an unknown control clears both outputs instead of failing.
			if (pageControl == null) {
				value = null;
				displayValue = string.Empty;
				return;
			}
			value = Json.Serialize(pageControl.Name);
			displayValue = pageControl.Name;
		}

		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				string designValue) {
			return designValue;
		}

		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject,
				string propertyName, Type valueType, string value) {
			return ExtraParameters;
		}
	}

}
