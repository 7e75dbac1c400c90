/*
 * Gives design mode the value of a property that holds the UId of a data source structure column.
 * The list of choices comes from the GetDataSourceStructureColumnNames service method. The value
 * is stored as a JSON string of the Guid. Its display text is found through the page data source
 * named by the control's DataSource property.
 */
namespace Norlelia.UI.WebControls
{

	#region Using Directives

	using System;
	using System.Collections.Generic;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Controls;

	#endregion

	public class DataSourceStructureColumnNamesProvider : WebServiceDesignModeValuesProvider
	{

		#region Properties: Public

		public override string DataService
		{
			get { return "Services/PageSchemaManagerService"; }
		}

		public override string DataGetMethod
		{
			get { return "GetDataSourceStructureColumnNames"; }
		}

		#endregion

		public override object DeserializeValue(UserConnection userConnection, object sourceObject, Type valueType,
			string designValue)
		{
			// designValue must be Guid text, or the Guid constructor throws.
			return new Guid(designValue);
		}

		public override Dictionary<string, string> GetFilters(UserConnection userConnection, object sourceObject,
			string propertyName, Type valueType, string value)
		{
			// The arguments are ignored; the provider's ExtraParameters are returned as they are.
			return ExtraParameters;
		}

		public override void SerializeValue(UserConnection userConnection, object sourceObject, Type valueType, object designValue,
			out object value, out string displayValue)
		{
			value = Json.Serialize(designValue.ToString());
			// Both outputs are set before the lookup, so when no data source or column matches,
			// the display text stays empty.
			displayValue = string.Empty;

			// Expects sourceObject to be a Component whose ParentSchema is a PageSchema.
			var sourceControl = sourceObject as Component;
			var pageSchema = sourceControl.ParentSchema as PageSchema;
			var datasourceName = sourceControl.GetPropertyValue("DataSource") as string;
			var datasource = pageSchema.FindPageControl(datasourceName) as DataSource;

			if (datasource != null)
			{
				var dataStructureColumn = datasource.CurrentStructure.Columns.FindByUId(new Guid(designValue.ToString()));
				if (dataStructureColumn != null)
				{
					// A column with a null or empty caption shows its Name instead.
					displayValue = LocalizableString.IsNullOrEmpty(dataStructureColumn.Caption)
						? dataStructureColumn.Name
						: dataStructureColumn.Caption.Value;
				}
			}
		}
	}
}
