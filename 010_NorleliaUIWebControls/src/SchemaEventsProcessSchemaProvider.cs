/*
 * Design-mode values provider for choosing the events process of a page schema, listed by the
 * DataService method GetSchemaEventsProcessSchemaCollection. The source object must be a
 * PageControl, and the filter sends its parent schema's UId as Id. SerializeValue ignores the
 * design value and reports the parent page schema's EventsProcessSchema: its UId, and its caption,
 * or its name when the caption is empty. DeserializeValue parses the design string as a GUID.
 */
using System;
using System.Collections.Generic;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.Core.Process;

namespace Norlelia.UI.WebControls
{

	public class SchemaEventsProcessSchemaProvider : WebServiceDesignModeValuesProvider
	{
		public override string DataService {
			get {
				return "Services/DataService";
			}
		}

		public override string DataGetMethod {
			get {
				return "GetSchemaEventsProcessSchemaCollection";
			}
		}
		
		public override Dictionary<string, string>	GetFilters(UserConnection userConnection, object sourceObject,
				string propertyName, Type valueType, string value) {
			var filters = new Dictionary<string, string>();
			var pageControl = sourceObject as PageControl;
			filters.Add("Id", pageControl.ParentSchema.UId.ToString());
			return filters;
		}

		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				string designValue) {
			return new Guid(designValue);
		}

		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType,
				object designValue, out object value, out string displayValue) {
			var pageControl = sourceObject as PageControl;
			var processSchema = (pageControl.ParentSchema as PageSchema).EventsProcessSchema;
			value = processSchema.UId;
			displayValue = LocalizableString.IsNullOrEmpty(processSchema.Caption) ? processSchema.Name : processSchema.Caption.Value;
		}
	}

}
