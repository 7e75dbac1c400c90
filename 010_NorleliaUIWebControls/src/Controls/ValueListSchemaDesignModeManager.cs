/*
 * Backs the designer for a value list schema. It keeps a flat tree in SchemaDataSource: the schema
 * is the root row and each entry of Schema.Items is a child row. AJAX handlers from the client
 * designer select, move, remove or edit items. Each handler resolves the client's id through
 * FindItemByUId, changes Schema.Items or the item, mirrors that change in SchemaDataSource, raises
 * OnSchemaChanged and queues a client callback through ScriptManager. The handlers read their
 * inputs from ExtraParameters keys, so InitializeInternalAjaxEvents must register those keys
 * first.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core;
using Norlelia.Core.Entities;
using Norlelia.UI.WebControls.Utilities;
using Norlelia.UI.WebControls.Utilities.Json.Converters;
using ColumnData = System.Collections.Generic.IDictionary<string, System.Collections.Generic.IDictionary<string, object>>;
using ColumnMetaData = System.Collections.Generic.IDictionary<string, object>;

namespace Norlelia.UI.WebControls.Controls {
	/// <summary>
	/// Tree rows for the root and for the items share the columns UId, Caption, Name, NodeType,
	/// TypeName and ParentId, so every row is built the same way.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.ValueListSchemaDesignModeManager")]
	public class ValueListSchemaDesignModeManager : SchemaDesignModeManager<ValueListSchema, ValueListSchemaDesignerSettings> {

		#region Fields: Protected

		protected static readonly string ResourceManagerName = "Norlelia.WebApp";

		#endregion

		#region Fields: Private

		/// <summary>
		/// Cache for the descriptor property below, which fills it on first read.
		/// </summary>
		private DesignModeClassDescriptor _valueListSchemaColumnReferenceSchemaClassDescriptor;

		#endregion

		#region Events

		/// <summary>
		/// Receives the selected item and flags that tell whether it can move up, move down or be
		/// removed; a host can use them to enable or disable its commands.
		/// </summary>
		public event SelectEventHandler OnSelectedItem;

		#endregion

		#region Properties: Private

		/// <summary>
		/// Объект описания класса колонок модели представления.
		/// </summary>
		private DesignModeClassDescriptor ValueListSchemaColumnReferenceSchemaClassDescriptor {
			get {
				if (_valueListSchemaColumnReferenceSchemaClassDescriptor != null) {
					return _valueListSchemaColumnReferenceSchemaClassDescriptor;
				}
				// Resolved for the EntitySchemaColumnReferenceSchema type in the
				// ColumnRefSchemaDetail usage, then kept for the life of this instance.
				_valueListSchemaColumnReferenceSchemaClassDescriptor =
					AppConnection.DesignModeClassResolver.ResolveClass(typeof(EntitySchemaColumnReferenceSchema),
						AppConnection.Workspace, DesignModeItemKind.Class, DesignModeUsageType.ColumnRefSchemaDetail);
				return _valueListSchemaColumnReferenceSchemaClassDescriptor;
			}
		}

		#endregion

		#region Properties: Public

		public override string XTypeName { get { return "valuelistschemadesignmodemanager"; } }

		#endregion

		#region Methods: Private

		/// <summary>
		/// Starts from the item's Name, read by reflection. In ItemName mode that name is returned
		/// as it is. Otherwise a non-empty localizable Caption property is used instead. Example:
		/// Name "Item2" with an empty Caption gives "Item2".
		/// </summary>
		private string GetCaption(MetaItem item) {
			object nameObject = ReflectionUtilities.GetPropertyValue(item, "Name");
			string caption = nameObject == null ? null : nameObject.ToString();
			if(Settings.StructureCaptionMode == TreeItemCaptionDisplayMode.ItemName) {
				return caption;
			}
			PropertyInfo captionProp = item.GetType().GetProperty("Caption");
			if(captionProp == null) {
				return caption;
			}
			var localizableCaption = (LocalizableString)ReflectionUtilities.GetPropertyValue(item, "Caption");
			if (LocalizableString.IsNullOrEmpty(localizableCaption)) {
				return caption;
			}
			return localizableCaption.Value;
		}

		/// <summary>
		/// NodeType and TypeName both hold the item's runtime type name, and ParentId holds the
		/// string form of the parent's UId.
		/// </summary>
		private Entity GetNodeRow(ValueListSchemaItem item, string parentId) {
			string uId = item.UId.ToString();
			Entity row = SchemaDataSource.CreateRow(true);
			row.SetColumnValue("UId", uId);
			row.SetColumnValue("Caption", GetCaption(item));
			row.SetColumnValue("Name", item.Name);
			row.SetColumnValue("NodeType", item.GetType().Name);
			row.SetColumnValue("TypeName", item.GetType().Name);
			row.SetColumnValue("ParentId", parentId);
			return row;
		}
		

		private Entity GetRootNodeRow() {
			Entity row = SchemaDataSource.CreateRow(true);
			string uId;
			uId = Schema.UId.ToString();
			row.SetColumnValue("UId", uId);
			row.SetColumnValue("Caption", GetCaption(Schema));
			row.SetColumnValue("Name", Schema.Name);
			row.SetColumnValue("NodeType", Schema.GetType().Name);
			row.SetColumnValue("TypeName", Schema.GetType().Name);
			// Guid.Empty as ParentId marks this row as the top of the tree.
			row.SetColumnValue("ParentId", Guid.Empty.ToString());
			return row;
		}

		private void CreateEntitySchemaTree(DataSourceRequest request) {
			Entity rootRow = GetRootNodeRow();
			// The old root row is removed by the schema UId before the new one is added, so a
			// rebuild doesn't leave two root rows.
			SchemaDataSource.Remove(this.Schema.UId);
			SchemaDataSource.Add(rootRow);

			foreach (ValueListSchemaItem valueListSchemaItem in Schema.Items) {
				// Each item row takes its parent id from the root row just built, so all items sit
				// directly under the schema.
				Entity row = GetNodeRow(valueListSchemaItem, rootRow.GetTypedColumnValue<string>("UId"));
				SchemaDataSource.Add(row);
			}

			// LoadRows sends the rebuilt rows for the given request.
			SchemaDataSource.LoadRows(request);
		}

		/// <summary>
		/// Handles three kinds of id. The UId of the schema's "Items" property gives null with the
		/// parent set to the schema. The schema's own UId gives the schema with the parent
		/// Guid.Empty. Any other id is parsed as a Guid and looked up in Items. When nothing
		/// matches, the method returns null and the parent is Guid.Empty; a string that isn't a
		/// Guid makes the Guid constructor throw.
		/// </summary>
		private object FindItemByUId(string selectedItemUId, out Guid parentUId) {
			Guid itemUId = MetaUtilities.GetObjectPropertyUId(Schema, "Items");
			if (selectedItemUId == itemUId.ToString()) {
				parentUId = Schema.UId;
				return null;
			}
			object result = null;
			parentUId = Guid.Empty;
			if (selectedItemUId.Equals(Schema.UId.ToString())) {
				result = Schema;
			} else {
				var uId = new Guid(selectedItemUId);
				ValueListSchemaItem schemaItem = Schema.Items.FindByUId(uId);
				if (schemaItem != null) {
					result = schemaItem;
					parentUId = Schema.UId;
				}
			}
			return result;
		}

		private void OnItemMove(object sender, AjaxEventArgs e) {
			// Reads itemId, an optional targetId, and a JSON "data" object whose "position" must
			// name an ItemMovePosition value.
			string itemSelectedUId = e.ExtraParameters["itemId"];

			Guid itemUId;
			object item = FindItemByUId(itemSelectedUId, out itemUId);

			Guid parentUId;

			// An empty targetId leaves the target null, so the neighbour of the moved item becomes
			// the target.
			object validTargetForMove =
				String.IsNullOrEmpty(e.ExtraParameters["targetId"])
					? null
					: FindItemByUId(e.ExtraParameters["targetId"], out parentUId);

			JObject param1 = (JObject)Json.Deserialize(e.ExtraParameters["data"]);
			string position = param1.Property("position").Value.ToString().Trim('"');

			var cargs1 = new SchemaChangedEventArgs { Cause = SchemaChangeCause.ItemsMove };
			var args = new ValueListSchemaItemEventArgs();

			// пермещаем только те элементы, которые являются ValueListSchemaItem
			if (item != null) {
				try {
					Type itemType = item.GetType();
					// The type name is compared by ordinal, so only an object whose runtime type
					// is named exactly ValueListSchemaItem is moved.
					if (string.CompareOrdinal(typeof (ValueListSchemaItem).Name, itemType.Name) == 0) {
						var valueListSchemaItem = (ValueListSchemaItem)item;
						int index = Schema.Items.IndexOf(valueListSchemaItem);

						var position1 = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), position);

						var valueListSchemaItem1 = validTargetForMove as ValueListSchemaItem;
						// With no item target, Above uses the item before and Below uses the item
						// after. Example: moving the item at index 2 Above targets index 1.
						if (valueListSchemaItem1 == null) {
							switch (position1) {
								case ItemMovePosition.Above:
									valueListSchemaItem1 = Schema.Items[index - 1];
									break;
								case ItemMovePosition.Below:
									valueListSchemaItem1 = Schema.Items[index + 1];
									break;
							}
						}

						// The target index is taken before the removal, so for a target after the
						// moved item it is lowered by one to match the shortened list.
						int indexTarget = Schema.Items.IndexOf(valueListSchemaItem1);
						Schema.Items.RemoveAt(index);
						if (indexTarget > index) {
							indexTarget--;
						}
						// Below inserts after the target, so the index moves by one but is capped
						// at Count, which is still a valid insert position. Example: 5 items,
						// target last, the moved item removed leaves 4 with the target at 3, so 4
						// stays within Count and the item goes last.
						if (position1 == ItemMovePosition.Below) {
							if (indexTarget + 1 <= Schema.Items.Count) {
								indexTarget++;
							}
						}
						Schema.Items.Insert(indexTarget, valueListSchemaItem);
						cargs1.Items.Add(valueListSchemaItem);

						// Mirrors the reorder in the tree using the target's UId and the position,
						// so the client tree matches Schema.Items.
						SchemaDataSource.Move(valueListSchemaItem.UId.ToString(), valueListSchemaItem1.UId.ToString(), position1);

						OnSchemaChanged(cargs1);
					}
				} finally {
					// Runs even when the move throws. Both move flags are sent as false.
					if (OnSelectedItem != null) {
						args.CanMoveUpItem = false;
						args.CanMoveDownItem = false;
						args.Item = item;
						OnSelectedItem(this, args);
					}
				}
			}
			// The first argument is the parent UId that FindItemByUId returned for the moved item.
			SelectItem(itemUId.ToString(), itemSelectedUId);
		}

		/// <summary>
		/// Изменяет свойство объекта.
		/// </summary>
		/// <param name="item">Объект для изменения.</param>
		/// <param name="parentUId">Родительский объект.</param>
		/// <param name="propertyName">Имя свойства.</param>
		/// <param name="propertyValue">Значение свойства, которое будет присвоено.</param>
		/// <param name="propertyDescriptor">Дескриптор свойства объекта.</param>
		/// <param name="value">Возвращаемое значение свойства.</param>
		private bool ChangeProperty(object item, Guid parentUId, string propertyName, string propertyValue,
			BaseDesignModeItemDescriptor propertyDescriptor, out object value) {
			// Turns the string value from the client into a typed value through the descriptor,
			// then sets it on the item by reflection.
			DesignModePropertyDescriptor pd = (DesignModePropertyDescriptor)propertyDescriptor;
			value =
				DesignModePropertyDescriptorJsonConverter.DeserializeValue(UserConnection, pd,
					item, propertyValue);
			try {
				ReflectionUtilities.SetPropertyValue(item, propertyName, value);
			} catch (Exception exception) {
				// When the setter throws, OnSchemaChangedCanceled reports the exception message.
				// Returning false stops the client response.
				var changedCanceledEventArgs = new SchemaChangedCanceledEventArgs {
					ProperyName = propertyName,
					ProperyValue = value,
					MessageType = MessageType.Error,
					Message = exception.Message
				};
				OnSchemaChangedCanceled(changedCanceledEventArgs);
				return false;
			}
			Entity row = null;
			// The root row is rebuilt for any property of the schema, since its Caption or Name
			// may have changed.
			if (item is Schema) {
				row = GetRootNodeRow();
				SchemaDataSource.Update(row);
			}

			var args = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.PropertyChanged,
				ProperyName = propertyName,
				ProperyValue = propertyValue
			};
			args.Items.Add(item);
			OnSchemaChanged(args);
			// Only Caption, Name, AutoValues and Flags change what the tree shows. For any other
			// property, OnSchemaChanged has already been raised, but false is returned, so
			// OnPropertyChanged sends no response.
			if (!propertyName.Equals("Caption") && !propertyName.Equals("Name") && !propertyName.Equals("AutoValues") &&
				!propertyName.Equals("Flags")) {
				return false;
			}
			if (item is ValueListSchemaItem) {
				var valueListSchemaItemProperty = item as ValueListSchemaItem;
				// обновляем только если изменили свойство для ValueListSchemaItem
				if (valueListSchemaItemProperty != null) {
					row = GetNodeRow(valueListSchemaItemProperty, parentUId.ToString());
				}
			}
			if (row != null) {
				SchemaDataSource.Update(row);
			}
			// The value sent back is HTML-encoded first and then serialized for its property type,
			// because it is inserted into a quoted script call.
			value =
				HttpUtility.HtmlEncode(value != null ? value.ToString() : string.Empty);
			value =
				DesignModePropertyDescriptorJsonConverter.SerializeValue(pd.PropertyType, pd.ExtendedPropertyType, value);
			return true;
		}

		private void OnPropertyChanged(object sender, AjaxEventArgs e) {
			// The item id comes inside the "data" JSON, while the property name and value come as
			// separate parameters.
			JObject param1 = (JObject)Json.Deserialize(e.ExtraParameters["data"]);
			string itemUId = param1.Property("itemId").Value.ToString().Trim('"');
			Guid uId;
			object item = FindItemByUId(itemUId, out uId);
			string propertyName = e.ExtraParameters["propertyName"];
			string propertyValue = e.ExtraParameters["propertyValue"];
			// The value is HTML-decoded before deserialization, which undoes the encoding used in
			// responses.
			propertyValue = HttpUtility.HtmlDecode(propertyValue);
			object value = null;
			DesignModeClassDescriptor classDescriptor = GetClassDescriptor(item.GetType(), item as IMetaItem);
			BaseDesignModeItemDescriptor propertyDescriptor = classDescriptor.Properties.FindByName(propertyName);
			// If the class has no descriptor for this property, the response is still sent, with
			// value null.
			if (((propertyDescriptor == null || ChangeProperty(item, uId, propertyName, propertyValue,
				propertyDescriptor, out value)))) {
				ScriptManager.AddScript("{0}.onPropertyChangedResponse('{1}', '{2}', '{3}');", ClientID, itemUId,
					propertyName, value);
			}
		}

		private void OnItemRemove(object sender, AjaxEventArgs e) {
			// "Ids" holds a JSON array, so several items can be removed in one call.
			var jsonObject = (JArray)Json.Deserialize(e.ExtraParameters["Ids"]);
			var args = new SchemaChangedEventArgs();
			foreach (var value in jsonObject.Children()) {
				string selectedItemUId = value.ToString().Trim('"');

				Guid parentUId;
				object item = FindItemByUId(selectedItemUId, out parentUId);

				args.Cause = SchemaChangeCause.ItemsRemove;
				// удаляем только те элементы, которые являются ValueListSchemaItem
				if (item != null) {
					// Any item that is found is reported, the schema included, but only
					// ValueListSchemaItem objects are taken out of Items and the tree.
					args.Items.Add(item);
					Type itemType = item.GetType();
					if (string.CompareOrdinal(typeof (ValueListSchemaItem).Name, itemType.Name) == 0) {
						Schema.Items.Remove(item as ValueListSchemaItem);
						SchemaDataSource.Remove(new Guid(selectedItemUId));
					}
				}
			}
			// One OnSchemaChanged for the whole batch, and none when nothing matched.
			if (args.Items.Count > 0) {
				OnSchemaChanged(args);
			}
		}

		private void OnSelectionChanged(object sender, AjaxEventArgs e) {
			string selectedItemId = e.ExtraParameters["selectedItemId"];
			string currentUsageTypeKey = e.ExtraParameters["usageType"] ?? string.Empty;
			// The value "availiable", in any case, selects the ColumnRefSchemaDetail usage;
			// anything else, or a missing value, selects Common.
			DesignModeUsageType usageType = currentUsageTypeKey.Equals("availiable", StringComparison.InvariantCultureIgnoreCase)
				? DesignModeUsageType.ColumnRefSchemaDetail
				: DesignModeUsageType.Common;
			Guid parentUId;
			object item = FindItemByUId(selectedItemId, out parentUId);
			DesignModeClassDescriptor classDescriptor;
			string selectedItemDescriptor = Json.Serialize(null);
			string classType;
			var args = new ValueListSchemaItemEventArgs();
			try {
				// A null item, meaning the Items node or an unknown id, gets a response with an
				// empty class type and clears the property grid. The finally block still raises
				// OnSelectedItem with all flags false.
				if (item == null) {
					args.CanMoveUpItem = false;
					args.CanMoveDownItem = false;
					args.CanRemoveItem = false;
					ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', {3});",
						ClientID, selectedItemId, string.Empty, selectedItemDescriptor);
					PropertyDataSource.Clear();
					return;
				}
				Type itemType = item.GetType();
				// bool.Parse throws unless the parameter is "true" or "false", in any case.
				bool requireTypeDescriptor = bool.Parse(e.ExtraParameters["requireTypeDescriptor"]);
				classDescriptor = GetClassDescriptor(itemType, usageType, item as IMetaItem);
				if (requireTypeDescriptor) {
					// Each values provider gets the current schema UId under "SchemaId", added or
					// overwritten, so its lookups refer to this schema.
					foreach (DesignModePropertyDescriptor pd in classDescriptor.Properties) {
						if (pd.ValuesProvider == null) {
							continue;
						}
						Dictionary<string, string> parameters = pd.ValuesProvider.ExtraParameters;
						if (!parameters.ContainsKey("SchemaId")) {
							parameters.Add("SchemaId", Schema.UId.ToString());
						} else {
							parameters["SchemaId"] = Schema.UId.ToString();
						}
					}
					selectedItemDescriptor = Json.Serialize(classDescriptor, new DesignModeClassDescriptorJsonConverter(UserConnection));
				}
				if (OnSelectedItem != null) {
					// The root schema can't be removed. For the schema, index -1 and count 0 make
					// both move flags false. For the first of 3 items, index 0 gives up false and
					// down true (0 < 2).
					args.CanRemoveItem = selectedItemId != Schema.UId.ToString();
					int index = -1;
					int count = 0;
					if (item is ValueListSchemaItem) {
						index = Schema.Items.IndexOf(item as ValueListSchemaItem);
						count = Schema.Items.Count;
					}
					args.Item = item;
					args.CanMoveUpItem = index > 0;
					args.CanMoveDownItem = index < count - 1;
				}
				classType = classDescriptor.ClassType.Name;
			} finally {
				// Runs on the early return for a null item as well, so listeners are always told
				// about the selection.
				if (OnSelectedItem != null) {
					OnSelectedItem(this, args);
				}
			}

			ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', {3});", ClientID, selectedItemId,
				classType, selectedItemDescriptor);
			// Fills the property grid with the selected item's current values after the client has
			// its descriptor.
			LoadPropertyValues(item, classDescriptor);
		}

		#endregion

		#region Methods: Protected

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			// The client script include is registered only on a full page render, not on AJAX
			// postbacks.
			if (Ext.IsAjaxRequest) {
				return;
			}
			ScriptManager.RegisterClientScriptIncludeInternal(
				typeof(PageSchemaDesignModeManager),
				"rm=Norlelia.UI.WebControls&r=schemadesignmodemanager.js");
		}

		protected override void InitializeInternalAjaxEvents() {
			base.InitializeInternalAjaxEvents();
			// The first argument of each Parameter is the key the handlers read from
			// ExtraParameters; ItemsAdd gets parameters but no handler here.
			AjaxEvents.PropertyChanged.Event += OnPropertyChanged;
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("data", "itemId", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyName", "propertyName", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyValue", "propertyValue", ParameterMode.Raw));
			AjaxEvents.ItemMove.Event += OnItemMove;
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("targetId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("data", "position", ParameterMode.Raw));
			AjaxEvents.ItemRemove.Event += OnItemRemove;
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("Ids", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("parentId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("data", "data", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.Event += OnSelectionChanged;
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("selectedItemId", "selectedItemId", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("requireTypeDescriptor", "requireTypeDescriptor", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("usageType", "usageType", ParameterMode.Raw));
		}

		protected override bool ApplySettings(ref SettingEventArgs args) {
			bool result = base.ApplySettings(ref args);
			return result;
		}

		protected override void SetPropertyDataSourceStructure(DesignModeClassDescriptor descriptor,
			IEnumerable<string> skipPropertiesNames) {
			// Rebuilds the property grid columns from scratch: a hidden UId key, one column per
			// property that isn't skipped, and two per event.
			DataSourceStructure propertyDataSourceStructure = PropertyDataSource.DefStructure;
			propertyDataSourceStructure.Columns.Clear();
			var dataValueTypeManager =
				(DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var idStructureColumn = new DataSourceStructureColumn {
				Name = "UId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Guid"),
				Caption = "Идентификатор",
				IsVisible = false
			};
			propertyDataSourceStructure.AddColumn(idStructureColumn);
			foreach (DesignModePropertyDescriptor item in descriptor.Properties) {
				if (GetIsPropertyNameInSkipped(item.Name, skipPropertiesNames)) {
					continue;
				}
				
				// A property with a values provider becomes a lookup column. Any other property
				// gets the data value type mapped from its CLR type.
				if (item.ValuesProvider != null) {
					AddPropertyLookupColumn(propertyDataSourceStructure, item, dataValueTypeManager);
				} else {
					DataValueType dataValueType =
						dataValueTypeManager.GetDataValueTypeByValueType(item.PropertyInfo.PropertyType);
					var dataSourceStructureColumn = new DataSourceStructureColumn {
						Name = item.Name,
						DataValueType = dataValueType,
						Caption = item.Caption
					};
					propertyDataSourceStructure.AddColumn(dataSourceStructureColumn);
				}
			}
			DataValueType textDataValueType = dataValueTypeManager.GetInstanceByName("Text");
			DataValueType booleanDataValueType = dataValueTypeManager.GetInstanceByName("Boolean");
			foreach (DesignModeEventDescriptor item in descriptor.Events) {
				if (GetIsPropertyNameInSkipped(item.Name, skipPropertiesNames)) {
					continue;
				}
				var dataSourceStructureColumn = new DataSourceStructureColumn {
					Name = item.Name,
					DataValueType = textDataValueType,
					Caption = item.Caption
				};
				propertyDataSourceStructure.AddColumn(dataSourceStructureColumn);
				// Each event also gets a Boolean "<name>_Handled" column next to its text column.
				dataSourceStructureColumn = new DataSourceStructureColumn {
					Name = item.Name + "_Handled",
					DataValueType = booleanDataValueType,
					Caption = item.Caption
				};
				propertyDataSourceStructure.AddColumn(dataSourceStructureColumn);
			}
			propertyDataSourceStructure.PrimaryColumnName = "UId";
			propertyDataSourceStructure.PrimaryDisplayColumnName = "Caption";
			// The schema is cleared so that the grid relies on the structure defined above.
			PropertyDataSource.Schema = null;
		}

		#endregion

		#region Methods: Public

		public override void Initialize() {
			base.Initialize();
			// Structure setup and the client DataChanged hook happen only on a full page load.
			if (Ext.IsAjaxRequest) {
				return;
			}
			InitializeSchemaDataSourceDefStructure();
			PropertyDataSource.AjaxEvents.DataChanged.OnClientEvent =
				ClientID + ".onPropertyDataSourceDataChanged(row, columnName);";
		}

		/// <summary>
		/// Passing false keeps the current column structure and only reloads the tree rows.
		/// </summary>
		public void InitializeSchemaDataSource(DataSourceRequest request, bool recreateStructure = true) {
			if (recreateStructure) {
				InitializeSchemaDataSourceDefStructure();
			}
			CreateEntitySchemaTree(request);
		}

		public void AddNewItem() {
			// Naming and value come from the current count. Example: with 3 items, the new item is
			// "Item4", its caption is the localized base text plus "4", and its Value is 3.
			int count = Schema.Items.Count + 1;
			string suffix = count.ToString(CultureInfo.InvariantCulture);
			var newItem = new ValueListSchemaItem {
				UId = Guid.NewGuid(),
				Name = "Item" + suffix,
				Caption =
					new LocalizableString("Norlelia.Core", "ValueListSchemaItem.Caption") + suffix,
				Value = count - 1
			};

			Schema.Items.Add(newItem);

			var args = new SchemaChangedEventArgs { Cause = SchemaChangeCause.ItemsAdd };

			Entity row = GetNodeRow(newItem, Schema.UId.ToString());
			SchemaDataSource.Add(row);
			SchemaDataSource.LoadRows();
			args.Items.Add(newItem);
			OnSchemaChanged(args);
			// Selects the new item under the schema root so the client shows its properties.
			SelectItem(Schema.UId.ToString(), newItem.UId.ToString());
		}

		#endregion

		/// <summary>
		/// Signature of OnSelectedItem handlers.
		/// </summary>
		public delegate void SelectEventHandler(object sender, ValueListSchemaItemEventArgs e);
	}
}
