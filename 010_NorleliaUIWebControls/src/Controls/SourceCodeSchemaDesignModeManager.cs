/*
 * Server-side design-mode manager for a source code schema. It keeps a hierarchical
 * SchemaDataSource tree in step with the schema's LocalizableStrings collection: one root row for
 * the schema, one group row for LocalizableStrings and one child row per string. Client actions
 * arrive as Ajax events wired in InitializeInternalAjaxEvents. Each handler reads raw extra
 * parameters, changes the schema, updates the tree rows, raises OnSchemaChanged and queues a
 * JavaScript callback through ScriptManager. Selection and moves also raise OnSelectedItem with
 * flags that say whether the selected item can be deleted or moved up or down.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Web;

namespace Norlelia.UI.WebControls.Controls
{
	using Newtonsoft.Json;
	using Newtonsoft.Json.Linq;

	using Norlelia.Common;
	using Json = Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <summary>
	/// Ties the server control to its client class by name. The generic arguments fix the schema
	/// type to SourceCodeSchema and the settings type to SourceCodeSchemaDesignerSettings.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.SourceCodeSchemaDesignModeManager")]
	public class SourceCodeSchemaDesignModeManager
		: SchemaDesignModeManager<SourceCodeSchema, SourceCodeSchemaDesignerSettings>
	{
		/// <summary>
		/// Used in two ways. GetNodeRow takes it as a property name on the schema, read by
		/// reflection. OnItemsAdd compares it with the type name the client sends when adding
		/// directly under the group node.
		/// </summary>
		public const string LocalizableStringsGroup = "LocalizableStrings";

		public delegate void SelectEventHandler(object sender, SourceCodeSchemaItemEventArgs e);

		/// <summary>
		/// Raised by OnSelectionChanged and MoveSourceCodeSchemaItem with capability flags, so
		/// hosting code can enable or disable its add, delete and move commands.
		/// </summary>
		public event SelectEventHandler OnSelectedItem;

		public override string XTypeName
		{
			get {
				return "sourcecodeschemadesignmodemanager";
			}
		}

		public string ClientParentId
		{
			set;
			get;
		}

		#region Static Methods: Private

		/// <summary>
		/// Runs the action only when the item's runtime type is T. A null item or an item of
		/// another type is skipped, so the caller's captured variables keep their initial values.
		/// </summary>
		private static void ApplyIfObjectIsAppropriate<T>(MetaItem item, Collection<T> collection, Action<T, Collection<T>> action) where T : MetaItem
		{
			var ls = item as T;
			if (ls != null) {
				action(ls, collection);
			}
		}

		/// <summary>
		/// Like the overload above, but a null item also triggers the action when typeFuncIfNull
		/// returns true. In that case the action receives null cast to T. The predicate is
		/// evaluated only when the item is null.
		/// </summary>
		private static void ApplyIfObjectIsAppropriate<T>(MetaItem item, Collection<T> collection,
			Func<bool> typeFuncIfNull, Action<T, Collection<T>> action) where T : MetaItem
		{
			if ((item == null && typeFuncIfNull()) || item is T) {
				action((T)item, collection);
			}
		}

		/// <summary>
		/// Swaps selectedItem with one neighbour in itemsCollection and returns that neighbour, or
		/// null if the item is already first and the move is Above. With a non-empty parentId the
		/// neighbour is the item with that UId; if no such item exists, the last item is used and
		/// position becomes Below. With an empty parentId, Above takes index-1 and Below takes
		/// index+1. Example: [A,B,C], B selected, Above, empty parentId gives index 1 and neighbour
		/// A, and the result is [B,A,C].
		/// </summary>
		private static MetaItem MoveItem<T>(T selectedItem, Guid parentId, SourceCodeSchema schema,
				ItemMovePosition position, IList<T> itemsCollection) where T : MetaItem
		{
			MetaItem parentItem = null;
			var selectedItemIndex = 0;
			if (!GuidUtilities.IsEmpty(parentId)) {
				parentItem = schema.FindItemByUId(parentId);
				if (parentItem == null) {
					position = ItemMovePosition.Below;
					var index = itemsCollection.Count - 1;
					parentItem = itemsCollection[index];
				}

				selectedItemIndex = itemsCollection.IndexOf(selectedItem);
			} else {
				selectedItemIndex = (itemsCollection.IndexOf(selectedItem));
			}

			if (parentItem == null) {
				if (position == ItemMovePosition.Above) {
					if (selectedItemIndex < 1) {
						return null;
					}

					parentItem = itemsCollection[selectedItemIndex - 1];
				} else if (position == ItemMovePosition.Below) { // Move to next
					parentItem = itemsCollection[selectedItemIndex + 1];
				}
			}

			// targetIndex must be read before the collection is written. Once selectedItem
			// overwrites that slot, IndexOf would no longer find the neighbour.
			var targetIndex = itemsCollection.IndexOf((T)parentItem);
			itemsCollection[targetIndex] = selectedItem;
			itemsCollection[selectedItemIndex] = (T)parentItem;
			return parentItem;
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Builds the tree row for a group node that stands for a schema property. Its UId comes
		/// from MetaUtilities.GetObjectPropertyUId and its parent is the schema root. In Name
		/// caption mode the caption is the property name; otherwise it is the property descriptor's
		/// caption, falling back to the property name when that caption is empty.
		/// </summary>
		private Entity GetNodeRow(string propertyName)
		{
			var row = SchemaDataSource.CreateRow(true);
			var uId = MetaUtilities.GetObjectPropertyUId(Schema, propertyName);
			var uIdAsString = uId.ToString();
			var prop = Schema.GetType().GetProperty(propertyName);
			var propDescriptor = DesignItemDescriptor.Properties.FindByName(propertyName);
			string caption = (Settings.StructureCaptionMode == SchemaStructureCaptionMode.Name)
				? prop.Name
				: !LocalizableString.IsNullOrEmpty(propDescriptor.Caption) 
					? propDescriptor.Caption.Value
					: prop.Name;
			row.SetColumnValue("UId", uIdAsString);
			row.SetColumnValue("Name", prop.Name);
			row.SetColumnValue("Caption", caption);
			row.SetColumnValue("ParentId", Schema.UId.ToString());
			row.SetColumnValue("TypeName", propertyName);
			return row;
		}

		/// <summary>
		/// Bulk initialization passes loadRows false; single additions pass true so the newly added
		/// row is loaded.
		/// </summary>
		private void AddSchemaDataSourceRow(MetaItem schemaUsing, Guid parentUId, bool loadRows)
		{
			var row = CreateSchemaDataSourceRow(schemaUsing, parentUId);
			SchemaDataSource.Add(row);
			if (loadRows) {
				SchemaDataSource.LoadRows();
			}
		}

		/// <summary>
		/// Adds the group row first and reads its UId back as a Guid, so every string row can point
		/// its ParentId at the group.
		/// </summary>
		private void InitializeSchemaDataSource(SourceCodeSchema schema)
		{
			Entity localizableStringsNode = GetNodeRow(LocalizableStringsGroup);
			var parentUId = new Guid(localizableStringsNode.GetColumnValue("UId").ToString());
			SchemaDataSource.Add(localizableStringsNode);
			foreach (var item in schema.LocalizableStrings) {
				AddSchemaDataSourceRow(item, parentUId, loadRows: false);
			}
		}

		/// <summary>
		/// Applies one property edit sent by the client. The value is HTML-decoded, converted
		/// through the property descriptor and assigned by reflection. The value is then serialized
		/// back for the client: as text, through the ControlImageProvider, through the descriptor's
		/// values provider, or through the JSON converter.
		/// </summary>
		private void OnPropertyChanged(object sender, AjaxEventArgs e)
		{
			var designItemId = e.ExtraParameters["itemId"];
			var propertyName = e.ExtraParameters["propertyName"];
			string propertyValue = e.ExtraParameters["propertyValue"];
			propertyValue = HttpUtility.HtmlDecode(propertyValue);
			Guid designItemUId;
			// An id that cannot be parsed leaves designItemUId as Guid.Empty.
			Guid.TryParse(designItemId, out designItemUId);
			// The root schema is not among its own items, so it is matched by UId before
			// searching.
			bool rootNode = designItemUId.Equals(Schema.UId);
			IMetaItem designItem = rootNode ? Schema : Schema.FindItemByUId(designItemUId);
			// This usage type asks the descriptor for both the editable value and the values
			// available from dictionaries.
			var bag = GetClassDescriptor(designItem.GetType(), DesignModeUsageType.EditValueAndAvailableValuesFromDictionary, designItem);
			var propertyDescriptor = bag.Properties.FindByName(propertyName);
			var propertyValueAsObject = DesignModePropertyDescriptorJsonConverter.DeserializeValue(UserConnection, propertyDescriptor, designItem, propertyValue);
			// The event carries the decoded raw string, not the converted object.
			var args = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.PropertyChanged,
				ProperyName = propertyName,
				ProperyValue = propertyValue
			};
			args.Items.Add(designItem);
			// The value is assigned before OnSchemaChanged so listeners see the new state.
			ReflectionUtilities.SetPropertyValue(designItem, propertyName, propertyValueAsObject);
			OnSchemaChanged(args);
			// Text values are re-encoded here to mirror the HtmlDecode applied to the incoming
			// value.
			if ((propertyValueAsObject is string) || (propertyValueAsObject is LocalizableString)) {
				propertyValueAsObject = HttpUtility.HtmlEncode(propertyValueAsObject.ToString());
			}

			string availableValues;

			if (propertyValueAsObject is ControlImage) {
				var imageValuesProvider = new ControlImageProvider();
				imageValuesProvider.SerializeValue(UserConnection, designItem, propertyDescriptor.PropertyInfo.PropertyType,
						propertyValueAsObject, out propertyValueAsObject, out availableValues);
			} else if (propertyDescriptor.ValuesProvider != null && propertyValueAsObject != null) {
				propertyDescriptor.ValuesProvider.SerializeValue(UserConnection, designItem,
						propertyDescriptor.PropertyInfo.PropertyType,
						propertyValueAsObject, out propertyValueAsObject, out availableValues);
			} else {
				propertyValueAsObject = DesignModePropertyDescriptorJsonConverter.SerializeValue(propertyDescriptor.PropertyType, propertyDescriptor.ExtendedPropertyType, propertyValueAsObject);
			}


			// Each branch can leave a non-string result, so it is turned into JSON text here.
			if (!(propertyValueAsObject is string)) {
				propertyValueAsObject = Json.Json.Serialize(propertyValueAsObject);
			}

			// The value is serialized once more, turning the JSON text into a quoted string
			// literal, then escaped for the single-quoted JavaScript argument. For the root node
			// the schema UId is sent as the item id.
			ScriptManager.AddScript("{0}.onPropertyChangedResponse('{1}', '{2}', '{3}');", ClientID,
					HttpUtility.JavaScriptStringEncode(rootNode ? Schema.UId.ToString() : designItemId),
					HttpUtility.JavaScriptStringEncode(propertyName),
					HttpUtility.JavaScriptStringEncode(Json.Json.Serialize(propertyValueAsObject)));
		}

		/// <summary>
		/// Throws ItemNotFoundException when the UId matches no item. Otherwise the item is removed
		/// from the schema, its tree row is removed by the same UId, and an ItemsRemove change is
		/// raised.
		/// </summary>
		private void OnControlRemove(object sender, AjaxEventArgs e)
		{
			var itemId = e.ExtraParameters["itemId"];
			var item = Schema.FindItemByUId(new Guid(itemId));
			if (item == null) {
				throw new ItemNotFoundException("ImageListSchemaItem");
			}

			Schema.RemoveItemByUId(item.UId);
			SchemaDataSource.Remove(item.UId);
			var args = new SchemaChangedEventArgs { Cause = SchemaChangeCause.ItemsRemove };
			args.Items.Add(item);
			OnSchemaChanged(args);
		}

		/// <summary>
		/// Moves a localizable string one step by swapping it with a neighbour. Items of any other
		/// type leave parentItem null, and the handler returns without changing anything or raising
		/// an event.
		/// </summary>
		private void OnControlMove(object sender, AjaxEventArgs e)
		{
			var parentIdValue = e.ExtraParameters["parentId"];
			var itemIdValue = e.ExtraParameters["itemId"];
			var positionValue = e.ExtraParameters["position"];
			// An empty parentId becomes Guid.Empty, which makes MoveItem choose the adjacent item
			// by position.
			Guid parentId = string.IsNullOrEmpty(parentIdValue) ? Guid.Empty : new Guid(parentIdValue);
			var position = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), positionValue);
			var item = Schema.FindItemByUId(new Guid(itemIdValue));
			MetaItem parentItem = null;
			ApplyIfObjectIsAppropriate(item, Schema.LocalizableStrings, (ls, collection) =>
				parentItem = MoveItem(ls, parentId, Schema, position, collection));

			// A null result means no swap took place, for example when moving the first item
			// Above.
			if (parentItem == null) {
				return;
			}
			var args = new SchemaChangedEventArgs { Cause = SchemaChangeCause.ItemsMove };
			args.Items.Add(item);
			// The tree row is moved relative to the neighbour it was swapped with, using the same
			// position.
			SchemaDataSource.Move(item.UId.ToString(), parentItem.UId.ToString(), position);
			OnSchemaChanged(args);
		}

		/// <summary>
		/// Answers a selection made on the client with the item's descriptor and property values.
		/// An unknown id clears the property grid, raises OnSelectedItem with default flags and
		/// stops. For a found item, the move flags come from its index among the localizable
		/// strings. With 3 strings, index 0 gives up false and down true, and index 2 gives up true
		/// and down false.
		/// </summary>
		private void OnSelectionChanged(object sender, AjaxEventArgs e)
		{
			var itemId = e.ExtraParameters["selectedItemId"];
			string usageTypeParam = e.ExtraParameters["usageType"];
			// Only the literal "availiable", in any letter case, selects the dictionary-only usage
			// type; every other value selects AssignTypedValueOnly.
			var usageType = usageTypeParam.ToLower() == "availiable"
					? DesignModeUsageType.AvailableValuesFromDictionaryOnly
					: DesignModeUsageType.AssignTypedValueOnly;
			Type itemType;
			string schemaItemUid;
			var bagAsString = Json.Json.Serialize(null);
			MetaItem designItem;
			var args = new SourceCodeSchemaItemEventArgs();
			var itemIndex = -1;
			var itemsCount = 0;
			// The root schema cannot be added to, deleted or moved, so all four flags are cleared.
			if (itemId.Equals(Schema.UId.ToString())) {
				args.CanAddItem = false;
				args.CanDeleteItem = false;
				args.CanMoveUpItem = false;
				args.CanMoveDownItem = false;
				itemType = Schema.GetType();
				schemaItemUid = Schema.UId.ToString();
				designItem = Schema;
			} else {
				designItem = Schema.FindItemByUId(new Guid(itemId));
				if (designItem != null) {
					args.CanDeleteItem = true;
					itemType = designItem.GetType();
					schemaItemUid = designItem.UId.ToString();
				} else {
					ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', {3});",
						ClientID, itemId, string.Empty, bagAsString);
					PropertyDataSource.Clear();
					if (OnSelectedItem != null) {
						OnSelectedItem(this, args);
					}

					return;
				}
			}

			ApplyIfObjectIsAppropriate(designItem, Schema.LocalizableStrings, (ls, collection) => {
				itemIndex = collection.IndexOf(ls);
				itemsCount = collection.Count;
			});

			// Items that are not localizable strings leave itemsCount at 0, so both move flags end
			// up false.
			if (itemsCount == 0) {
				args.CanMoveUpItem = false;
				args.CanMoveDownItem = false;
			} else {
				args.CanMoveUpItem = itemIndex > 0;
				args.CanMoveDownItem = itemIndex < (itemsCount - 1);
			}

			if (OnSelectedItem != null) {
				OnSelectedItem(this, args);
			}
			var descriptor = GetClassDescriptor(itemType, usageType, designItem);
			// bool.Parse accepts only "true" or "false" in any letter case; any other text throws
			// a FormatException.
			var requireTypeDescriptor = bool.Parse(e.ExtraParameters["requireTypeDescriptor"]);
			bagAsString = requireTypeDescriptor ? GetSerializedDescriptor(descriptor) : Json.Json.Serialize(null);
			ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', '{3}', {4});", ClientID,
				schemaItemUid, itemId, descriptor.ClassType.Name, bagAsString);
			// Property values are loaded only after the client callback and the OnSelectedItem
			// event.
			LoadPropertyValues(designItem, descriptor);
		}

		/// <summary>
		/// The converter is built with UserConnection, so serialization can use the current
		/// connection.
		/// </summary>
		private string GetSerializedDescriptor(DesignModeClassDescriptor descriptor)
		{
			return Json.Json.Serialize(descriptor, new DesignModeClassDescriptorJsonConverter(UserConnection));
		}

		/// <summary>
		/// Adds the root row. Its null ParentId makes it the top of the hierarchy that the other
		/// rows hang from.
		/// </summary>
		private void InitializeDesignerSourceCodeSchema()
		{
			Entity schemaEntityRow = SchemaDataSource.CreateRow(true);
			schemaEntityRow.SetColumnValue("UId", Schema.UId);
			schemaEntityRow.SetColumnValue("Name", Schema.Name);
			schemaEntityRow.SetColumnValue("Caption", GetCaption(Schema));
			schemaEntityRow.SetColumnValue("ParentId", null);
			schemaEntityRow.SetColumnValue("TypeName", "SourceCodeSchema");
			SchemaDataSource.Add(schemaEntityRow);
		}

		/// <summary>
		/// Gives the new item a fresh Guid, appends it to the collection and adds its tree row with
		/// an immediate reload.
		/// </summary>
		private MetaItem AddSourceCodeSchemaMetaItem<T>(Guid parentUId, ICollection<T> items)
			where T : MetaItem, new()
		{
			var item = new T { UId = Guid.NewGuid() };
			items.Add(item);
			AddSchemaDataSourceRow(item, parentUId, true);
			return item;
		}

		/// <summary>
		/// Adds a new localizable string. The data JSON supplies typeName and parentId, and any
		/// surrounding double quotes are stripped. Nothing is added when the parent is the schema
		/// root.
		/// </summary>
		private void OnItemsAdd(object sender, AjaxEventArgs e)
		{
			var actualParentItemId = new Guid(e.ExtraParameters["parentId"]);
			if (actualParentItemId == Schema.UId) {
				return;
			}
			var data = (JObject)Json.Json.Deserialize(e.ExtraParameters["data"]);
			var itemTypeName = data.Property("typeName").Value.ToString().Trim(new[] { '"' });
			var parentIdString = data.Property("parentId").Value.ToString().Trim(new[] { '"' });
			var parentItem = Schema.FindItemByUId(actualParentItemId);
			// When the parent id matches no schema item, for example the group row, that id
			// becomes the new row's parent. When the parent is an existing string, the data's
			// parentId is used, so the new string becomes its sibling.
			var itemParentId = (parentItem == null) ? actualParentItemId : new Guid(parentIdString);
			MetaItem addedItem = null;
			// Adds the item when the parent is a localizable string, or when there is no parent
			// item and typeName equals LocalizableStringsGroup. Otherwise addedItem stays null and
			// the handler returns.
			ApplyIfObjectIsAppropriate(parentItem, Schema.LocalizableStrings,
				() => itemTypeName == LocalizableStringsGroup,
				(localizableString, collection) =>
					addedItem = AddSourceCodeSchemaMetaItem(itemParentId, collection));

			if (addedItem == null) {
				return;
			}
			var args = new SchemaChangedEventArgs { Cause = SchemaChangeCause.ItemsAdd };
			args.Items.Add(addedItem);
			OnSchemaChanged(args);
			// Selects the new item on the client under the parent id taken from the data.
			SelectItem(parentIdString, addedItem.UId.ToString());
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Adds a hidden Guid column named ParentId and makes it the hierarchical column, which the
		/// tree rows use to link to their parents.
		/// </summary>
		protected override void InitializeSchemaDataSourceHierarchicalColumn()
		{
			var structure = SchemaDataSource.DefStructure;
			structure.HierarchicalColumnName = "ParentId";
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var structureColumn = new DataSourceStructureColumn {
				Name = "ParentId",
				DataValueType = ((Manager<DataValueTypeManagerItem, DataValueType>)dataValueTypeManager).GetInstanceByName("Guid"),
				Caption = "Родитель",
				IsVisible = false
			};
			structure.AddColumn(structureColumn);
		}

		/// <summary>
		/// Script includes are registered only on full page loads, because Ajax responses reuse
		/// what is already loaded. The jshint scripts are skipped for user agents containing "MSIE
		/// 8".
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (Ext.IsAjaxRequest) {
				return;
			}
			var type = typeof(SourceCodeSchemaDesignModeManager);
			ScriptManager.RegisterClientScriptIncludeInternal(type,
				"rm=Norlelia.UI.WebControls&r=schemadesignmodemanager.js");
			ScriptManager.RegisterClientScriptIncludeInternal(
				"rm=Norlelia.UI.WebControls&r=sourceCodeSchemaDesigner.js");
			var userAgent = HttpContext.Current.Request.UserAgent;
			if (!string.IsNullOrEmpty(userAgent) && userAgent.Contains("MSIE 8")) {
				return;
			}
			ScriptManager.RegisterClientScriptIncludeInternal(
				"rm=Norlelia.UI.WebControls&r=jshint.js");
			ScriptManager.RegisterClientScriptIncludeInternal(
				"rm=Norlelia.UI.WebControls&r=jshintoptions.js");
		}

		/// <summary>
		/// Each registered parameter name must match the key its handler reads from
		/// ExtraParameters. Raw mode passes the client expression through unchanged.
		/// </summary>
		protected override void InitializeInternalAjaxEvents()
		{
			base.InitializeInternalAjaxEvents();
			// добавление нового элемента
			AjaxEvents.ItemsAdd.Event += OnItemsAdd;
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("parentId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("data", "data", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));

			// изменение свойства
			AjaxEvents.PropertyChanged.Event += OnPropertyChanged;
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyName", "propertyName", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyValue", "propertyValue", ParameterMode.Raw));

			// удаление элемента
			AjaxEvents.ItemRemove.Event += OnControlRemove;
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("parentItemId", "parentItemId", ParameterMode.Raw));
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("parentPropertyId", "parentPropertyId", ParameterMode.Raw));

			// перемещение элемента
			AjaxEvents.ItemMove.Event += OnControlMove;
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("parentId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));

			// выбор элемента
			AjaxEvents.SelectionChanged.Event += OnSelectionChanged;
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("selectedItemId", "selectedItemId",
				ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("requireTypeDescriptor", "requireTypeDescriptor",
				ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("usageType", "usageType", ParameterMode.Raw));
		}

		/// <summary>
		/// Caption fallback order: the Caption property in the current culture, then the string's
		/// Value in the current culture, then the item's Name.
		/// </summary>
		protected virtual string GetCaption(SchemaLocalizableString item)
		{
			var captionProp = (LocalizableString)ReflectionUtilities.GetPropertyValue(item, "Caption");
			var captionValue = captionProp.GetCultureValue(GeneralResourceStorage.CurrentCulture, false);
			if (StringUtilities.IsNotNullOrEmpty(captionValue)) {
				return captionValue;
			}
			var value = item.Value.GetCultureValue(GeneralResourceStorage.CurrentCulture, false);
			return StringUtilities.IsNotNullOrEmpty(value) ? value : item.Name;
		}

		/// <summary>
		/// CreateSchemaDataSourceRow calls this overload with a MetaItem, so localizable strings
		/// are dispatched to their own overload by a runtime check. A Caption property that is
		/// missing, null or throws on read makes the method return Name.
		/// </summary>
		protected virtual string GetCaption(MetaItem item)
		{
			if (Settings.StructureCaptionMode == SchemaStructureCaptionMode.Name) {
				return item.Name;
			}
			var localizableString = item as SchemaLocalizableString;
			if (localizableString != null) {
				return GetCaption(localizableString);
			}

			if (item is SchemaUsing) {
				return item.Name;
			}

			LocalizableString captionProp;
			try {
				captionProp = (LocalizableString)ReflectionUtilities.GetPropertyValue(item, "Caption");
				if (captionProp == null) {
					return item.Name;
				}
			} catch {
				return item.Name;
			}
			var captionValue = captionProp.GetCultureValue(GeneralResourceStorage.CurrentCulture, false);
			return StringUtilities.IsNotNullOrEmpty(captionValue) ? captionValue : item.Name;
		}

		/// <summary>
		/// Uses the schema's caption value unless it is empty or Name caption mode is set.
		/// </summary>
		protected virtual string GetCaption(SourceCodeSchema schema)
		{
			if (Settings.StructureCaptionMode == SchemaStructureCaptionMode.Name) {
				return schema.Name;
			}

			return string.IsNullOrEmpty(schema.Caption.Value) ? schema.Name : schema.Caption.Value;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// On full page loads only, points the property data source's client DataChanged handler at
		/// this control's client object.
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			if (Ext.IsAjaxRequest) {
				return;
			}
			PropertyDataSource.AjaxEvents.DataChanged.OnClientEvent =
					ClientID + ".onPropertyDataSourceDataChanged(row, columnName);";
		}

		/// <summary>
		/// Rebuilds the tree from scratch. The root row is added before the group and string rows,
		/// so parents always come before their children.
		/// </summary>
		public void InitializeSchemaDataSource()
		{
			SchemaDataSource.Clear();
			InitializeDesignerSourceCodeSchema();
			InitializeSchemaDataSource(Schema);
		}

		/// <summary>
		/// Delegates to the inherited parameterless overload.
		/// </summary>
		public void InitializeSchemaDataSourceDefStructure(SourceCodeSchema source)
		{
			InitializeSchemaDataSourceDefStructure();
		}

		/// <summary>
		/// Moves an item to an index position. The position is capped at the number of strings, and
		/// the item is removed from the schema and re-inserted. If the target is the schema root,
		/// the item is appended at the end. Example: 4 strings, item at index 1, position 3 gives
		/// Below; after removal the count is 3, so the item is inserted at index 3, the end. The
		/// move flags use the item's index from before the move.
		/// </summary>
		public void MoveSourceCodeSchemaItem(Guid parentUId, Guid itemUId, Guid targetItemUId, int position)
		{
			var item = Schema.FindItemByUId(itemUId);
			var itemIndex = 0;
			var itemsCount = 0;
			ApplyIfObjectIsAppropriate(item, Schema.LocalizableStrings, (ls, collection) => {
				itemIndex = collection.IndexOf(ls);
				itemsCount = collection.Count;
			});
			if (position > itemsCount) {
				position = itemsCount;
			}
			var args = new SchemaChangedEventArgs { Cause = SchemaChangeCause.ItemsMove };
			args.Items.Add(item);
			OnSchemaChanged(args);
			// The position kind is Above when the item moves to a smaller index, and Below
			// otherwise, including no change.
			var positionKind = itemIndex > position ? ItemMovePosition.Above : ItemMovePosition.Below;
			Schema.RemoveItemByUId(item.UId);
			if (targetItemUId == Schema.UId) {
				positionKind = ItemMovePosition.Append;
				ApplyIfObjectIsAppropriate(item, Schema.LocalizableStrings, (ls, col) => position = col.Count);
			}
			ApplyIfObjectIsAppropriate(item, Schema.LocalizableStrings, (ls, col) => {
				position = Math.Min(position, col.Count);
				col.Insert(position, ls);
			});
			// The tree row supplies the client-side id, which SelectItem uses to reselect the
			// moved item.
			var row = SchemaDataSource.Rows.Find("UId", item.UId);
			var clientItemId = row.GetColumnValue("ClientId").ToString();
			var actualArgs = new SourceCodeSchemaItemEventArgs();
			if (itemsCount == 0) {
				actualArgs.CanMoveUpItem = false;
				actualArgs.CanMoveDownItem = false;
			} else {
				actualArgs.CanMoveUpItem = itemIndex > 0;
				actualArgs.CanMoveDownItem = itemIndex < (itemsCount - 1);
			}
			actualArgs.CanDeleteItem = true;
			if (OnSelectedItem != null) {
				OnSelectedItem(this, actualArgs);
			}
			SelectItem(string.Empty, clientItemId);
			ScriptManager.AddScript("{0}.onControlMoveResponse('{1}', '{2}', {3}, '{4}', '{5}');", ClientID, parentUId, itemUId, position, targetItemUId, positionKind.ToString());

		}

		/// <summary>
		/// Builds the tree row for any meta item under the given parent. The row's TypeName is the
		/// runtime class name.
		/// </summary>
		public Entity CreateSchemaDataSourceRow(MetaItem item, Guid parentUId)
		{
			var row = SchemaDataSource.CreateRow(true);
			row.SetColumnValue("UId", item.UId);
			row.SetColumnValue("Name", item.Name);
			row.SetColumnValue("Caption", GetCaption(item));
			row.SetColumnValue("ParentId", parentUId);
			row.SetColumnValue("TypeName", item.GetType().Name);
			return row;
		}

		/// <summary>
		/// Defines the columns of the source code log grid, all of them text. UId is the hidden
		/// primary column, Position and Type are narrow at width 10, and each caption is a
		/// localizable string from the designer's resources.
		/// </summary>
		public void InitializeSourceCodeLogDataSourceDefStructure(VirtualDataSource logDataSource)
		{
			var structure = logDataSource.DefStructure;
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			structure.PrimaryColumnName = "UId";
			var structureColumn = new DataSourceStructureColumn {
				Name = "UId",
				ValueColumnName = "UId",
				DataValueType = ((Manager<DataValueTypeManagerItem, DataValueType>)dataValueTypeManager).GetInstanceByName("Text"),
				Caption =
					new LocalizableString("Norlelia.WebApp.SourceCodeSchemaDesigner",
						"SourceCodeLog.SourceCodeLogGrid.UId.Caption"),
				IsVisible = false
			};
			structure.AddColumn(structureColumn);
			structureColumn = new DataSourceStructureColumn {
				Name = "Position",
				ValueColumnName = "Position",
				DataValueType = ((Manager<DataValueTypeManagerItem, DataValueType>)dataValueTypeManager).GetInstanceByName("Text"),
				Width = 10,
				Caption =
					new LocalizableString("Norlelia.WebApp.SourceCodeSchemaDesigner",
						"SourceCodeLog.SourceCodeLogGrid.Position.Caption")
			};
			structure.AddColumn(structureColumn);
			structureColumn = new DataSourceStructureColumn {
				Name = "Code",
				ValueColumnName = "Code",
				DataValueType = ((Manager<DataValueTypeManagerItem, DataValueType>)dataValueTypeManager).GetInstanceByName("Text"),
				Caption =
					new LocalizableString("Norlelia.WebApp.SourceCodeSchemaDesigner",
						"SourceCodeLog.SourceCodeLogGrid.Code.Caption")
			};
			structure.AddColumn(structureColumn);
			structureColumn = new DataSourceStructureColumn {
				Name = "Description",
				ValueColumnName = "Description",
				DataValueType = ((Manager<DataValueTypeManagerItem, DataValueType>)dataValueTypeManager).GetInstanceByName("Text"),
				Caption =
					new LocalizableString("Norlelia.WebApp.SourceCodeSchemaDesigner",
						"SourceCodeLog.SourceCodeLogGrid.Description.Caption")
			};
			structure.AddColumn(structureColumn);
			structureColumn = new DataSourceStructureColumn {
				Name = "Type",
				ValueColumnName = "Type",
				DataValueType = ((Manager<DataValueTypeManagerItem, DataValueType>)dataValueTypeManager).GetInstanceByName("Text"),
				Width = 10,
				Caption =
					new LocalizableString("Norlelia.WebApp.SourceCodeSchemaDesigner",
						"SourceCodeLog.SourceCodeLogGrid.Type.Caption")
			};
			structure.AddColumn(structureColumn);
		}

		#endregion
	}
}
