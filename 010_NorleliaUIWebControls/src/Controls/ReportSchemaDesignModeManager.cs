/*
 * Serves a report schema to a client-side schema designer and applies property edits made there
 * back to the schema. InitializeSchemaDataSource fills the schema data source with a single root
 * row for the schema, sends the client its class descriptor, and then loads the property values.
 * Property edits arrive through the PropertyChanged Ajax event registered in
 * InitializeInternalAjaxEvents, or through ChangeDesignItemProperty on the server. Both go through
 * OnPropertyChanged, which sets the property by reflection, raises the schema-changed notification
 * and queues a client response script.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Newtonsoft.Json;
using Norlelia.Common;
using Norlelia.Core;
using Norlelia.UI.WebControls.Utilities;
using Norlelia.Core.Entities;
using Norlelia.UI.WebControls.Utilities.Json.Converters;
using Norlelia.Common.Json;
using Norlelia.Reports;

namespace Norlelia.UI.WebControls.Controls
{
	[InstanceOf(ClassName = "Norlelia.ReportSchemaDesignModeManager")]
	public class ReportSchemaDesignModeManager : SchemaDesignModeManager<ReportSchema, ReportSchemaDesignerSettings>
	{

		#region Properties

		public override String XTypeName { get { return "reportschemadesignmodemanager"; } }

		#endregion

		#region Methods

		/// <summary>
		/// Serializes with a converter bound to the current UserConnection, so the JSON is built in
		/// that connection's context.
		/// </summary>
		private string GetSerializedDescriptor(DesignModeClassDescriptor descriptor) {
			return Norlelia.Common.Json.Json.Serialize(descriptor, new DesignModeClassDescriptorJsonConverter(UserConnection));
		}

		/// <summary>
		/// Инициализирует источник данных схемы, добавляя строку, описывающую схему.
		/// </summary>
		private void InitializeDesignerReportSchema() {
			// Builds the one row that stands for the whole schema. A null ParentUId makes it a
			// root node under the hierarchical column set in
			// InitializeSchemaDataSourceHierarchicalColumn.
			Entity schemaRow = SchemaDataSource.CreateRow(true);
			schemaRow.SetColumnValue("UId", Schema.UId);
			schemaRow.SetColumnValue("Name", Schema.Name);
			schemaRow.SetColumnValue("Caption", Schema.Caption);
			schemaRow.SetColumnValue("ParentUId", null);
			schemaRow.SetColumnValue("typeName", "ReportSchema");
			SchemaDataSource.Add(schemaRow);
			SchemaDataSource.LoadRows(null);
		}

		/// <summary>
		/// Shared handler for client Ajax edits and for ChangeDesignItemProperty, which passes a
		/// null sender. An unknown property name returns silently, so the schema is left unchanged
		/// and no response script is sent.
		/// </summary>
		private void OnPropertyChanged(object sender, AjaxEventArgs e) {
			string propertyName = e.ExtraParameters["propertyName"];
			string propertyValue = e.ExtraParameters["propertyValue"];
			DesignModePropertyDescriptor propertyDescriptor = DesignItemDescriptor.Properties.FindByName(propertyName);
			if (propertyDescriptor == null) {
				return;
			}
			object propertyNewValue = DesignModePropertyDescriptorJsonConverter.DeserializeValue(UserConnection, propertyDescriptor, Schema, propertyValue);
			// The change arguments carry the raw client string, not the deserialized value, and
			// list the schema as the only changed item.
			var args = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.PropertyChanged,
				ProperyName = propertyName,
				ProperyValue = propertyValue,
			};
			args.Items.Add(Schema);
			// The property is set before OnSchemaChanged runs, so handlers already see the new
			// value.
			ReflectionUtilities.SetPropertyValue(Schema, propertyName, propertyNewValue);
			OnSchemaChanged(args);
			string text;
			// Turns the stored value back into client form: through the descriptor's values
			// provider when there is one and the value is non-null, otherwise through the generic
			// converter using the property type and extended type.
			if (propertyDescriptor.ValuesProvider != null && propertyNewValue != null) {
				propertyDescriptor.ValuesProvider.SerializeValue(UserConnection, Schema, propertyDescriptor.PropertyInfo.PropertyType,
					propertyNewValue, out propertyNewValue, out text);
			} else {
				propertyNewValue = DesignModePropertyDescriptorJsonConverter.SerializeValue(propertyDescriptor.PropertyType,
				propertyDescriptor.ExtendedPropertyType, propertyNewValue);
			}
			// Both the name and the value are JavaScript-string-encoded, because they are placed
			// inside single-quoted literals in the generated script.
			ScriptManager.AddScript(
				"{0}.onPropertyChangedResponse('{1}', '{2}', '{3}');", ClientID, Schema.UId.ToString(),
				HttpUtility.JavaScriptStringEncode(propertyName), HttpUtility.JavaScriptStringEncode(propertyNewValue.ToString()));
		}


		/// <summary>
		/// Adds a hidden Guid column ParentUId and makes it the structure's hierarchical column name,
		/// which the hierarchy uses to link rows.
		/// </summary>
		protected override void InitializeSchemaDataSourceHierarchicalColumn() {
			DataSourceStructure structure = SchemaDataSource.DefStructure;
			structure.HierarchicalColumnName = "ParentUId";
			var manager = (DataValueTypeManager) UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var parentUIdColumn = new DataSourceStructureColumn {
				Name = "ParentUId",
				DataValueType = manager.GetInstanceByName("Guid"),
				IsVisible = false,
			};
			structure.AddColumn(parentUIdColumn);
		}

		protected override void InitializeInternalAjaxEvents() {
			base.InitializeInternalAjaxEvents();
			AjaxEvents.PropertyChanged.Event += OnPropertyChanged;
			// Registers the raw client parameters that OnPropertyChanged reads from
			// ExtraParameters by name.
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyName", "propertyName", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyValue", "propertyValue", ParameterMode.Raw));
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			// During Ajax requests the designer script is not registered again.
			if (Ext.IsAjaxRequest) {
				return;
			}
			ScriptManager.RegisterClientScriptIncludeInternal(typeof(ReportSchemaDesignModeManager),
				"rm=Norlelia.UI.WebControls&r=schemadesignmodemanager.js");
		}

		/// <summary>
		/// Инициализирует менеджер проектирования.
		/// </summary>
		public override void Initialize() {
			base.Initialize();
			// Forwards each property-grid data change to the client manager, passing the row and
			// the column name.
			PropertyDataSource.AjaxEvents.DataChanged.OnClientEvent = ClientID + ".onPropertyDataSourceDataChanged(row, columnName);";
		}

		/// <summary>
		/// Инициализирует структуру источника данных схемы.
		/// </summary>
		public void InitializeSchemaDataSourceDefStructure(ReportSchema designedItem) {
			InitializeSchemaDataSourceDefStructure();
		}

		/// <summary>
		/// Инициализирует источник данных схемы и загружает значения свойств схемы.
		/// Данные о дочерних элементах основной схемы не загружаются.
		/// </summary>
		public void InitializeSchemaDataSource() {
			// Clears the data source first, so repeated calls leave one schema row rather than
			// adding duplicates.
			SchemaDataSource.Clear();
			InitializeDesignerReportSchema();
			var classDescriptor = GetClassDescriptor(Schema.GetType(), DesignModeUsageType.Report, Schema);
			string serializedClassDescriptor = GetSerializedDescriptor(classDescriptor);
			// The serialized descriptor is inserted as a raw JSON literal in the fifth argument.
			// The other arguments are quoted strings.
			ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', '{3}', {4});", ClientID,
				Schema.UId, HttpUtility.JavaScriptStringEncode(Schema.Name), classDescriptor.ClassType.Name, serializedClassDescriptor);
			LoadPropertyValues(Schema, classDescriptor);
		}

		/// <summary>
		/// Изменяет значение свойства указанного объекта.
		/// </summary>
		/// <param name="propertyName">Имя свойства.</param>
		/// <param name="propertyValue">Значение свойства.</param>
		public void ChangeDesignItemProperty(string propertyName, string propertyValue) {
			// Wraps the arguments in the same parameter names the Ajax event uses, so a
			// server-side change takes the same path as a client edit.
			var args = new ParameterCollection {
				new Parameter("propertyName", propertyName),
				new Parameter("propertyValue", propertyValue),
			};
			var eventArgs = new AjaxEventArgs(args);
			OnPropertyChanged(null, eventArgs);
		}

		public void UploadReport() {
			
		}

		public void DownloadReport() {
			
		}

		#endregion

	}
}
