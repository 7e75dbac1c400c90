/*
 * Runs the server side of a designer for client unit schemas. It builds a hierarchical data source
 * of rows that mirror the schema: one root row, one group node per item collection, and one row
 * per item. It also answers AJAX events from the browser designer to add, remove, move, select and
 * edit items. Each handler first changes the Schema object, then mirrors the change in
 * SchemaDataSource where needed, raises OnSchemaChanged, and queues a client script reply through
 * ScriptManager. Selection and move handlers tell OnSelectedItem subscribers which add, delete and
 * move actions are allowed. InitializeInternalAjaxEvents wires the handlers and their raw
 * parameters, and InitializeSchemaDataSource rebuilds every tree row from the current Schema.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Linq;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Data;
	using System.Drawing.Design;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Web;
	using System.Web.UI;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Json = Norlelia.Common.Json;

	/// <summary>
	/// Designer manager bound to ClientUnitSchema with its designer settings; it adds
	/// client-unit-specific groups, captions and AJAX handlers on top of the generic schema design
	/// mode manager.
	/// </summary>
	[InstanceOf(ClassName="Norlelia.ClientUnitSchemaDesignModeManager")]
	public class ClientUnitSchemaDesignModeManager: SchemaDesignModeManager<ClientUnitSchema, ClientUnitSchemaDesignerSettings> {
		#region Constants: Public

		/// <summary>
		/// Each group name is passed to GetNodeRow, which reflects on the schema type by that name,
		/// so it must match a schema property name. OnItemsAdd also compares the typeName sent by
		/// the client against these names to choose the collection that receives a new item.
		/// </summary>
		public const string LocalizableStringsGroup = "LocalizableStrings";
		public const string DependenciesGroup = "Dependencies";
		public const string MessagesGroup = "Messages";
		public const string ImagesGroup = "Images";
		public const string ParametersGroup = "Parameters";

		#endregion

		#region Delegates: Public

		/// <summary>
		/// Subscribers get a ClientUnitSchemaItemEventArgs whose Can* flags describe which toolbar
		/// actions apply to the item that was just selected or moved.
		/// </summary>
		public delegate void SelectEventHandler(object sender, ClientUnitSchemaItemEventArgs e);

		#endregion

		#region Fields: Private

		/// <summary>
		/// Backing delegate for OnSelectedItem. Handlers in this class read it directly, check it
		/// for null and invoke it.
		/// </summary>
		private SelectEventHandler _OnSelectedItem;

		#endregion

		#region Properties: Public

		public string ClientParentId { get; set; }

		public override string XTypeName
		{
			get {
				return "clientunitschemadesignmodemanager";
			}
		}

		#endregion

		#region Events

		/// <summary>
		/// The accessors keep field-like event behaviour without a lock. Adding the same handler
		/// twice makes it run twice. Removing a handler that was never added leaves the list
		/// unchanged, because Delegate.Remove returns the source when value is absent.
		/// </summary>
		public event SelectEventHandler OnSelectedItem {
			add {
				// Don't let two threads try to assign a new value simultaneously by spinning in a loop
				// until no other thread has modified the field.
				SelectEventHandler itemSelected;
				SelectEventHandler newSelEvt;
				do {
					// We want to modify the existing value so we have to get it and
					// store off a copy of it so we can determine if another thread
					// has modified it since we want to retain that modification.
					itemSelected = _OnSelectedItem;
					newSelEvt = (SelectEventHandler) Delegate.Combine(itemSelected, value);

					// Because CompareExchange is passed the existing value as an argument when we
					// change the field, the CompareExchange will only allow the change to succeed
					// if another thread has not changed the value already.
					// It returns a reference to the original value so we use a loop to make sure
					// we retain any changes made by an external thread.
				} while (
					// If our thread succeeded in changing the values, stop looping.
					!ReferenceEquals(
						Interlocked.CompareExchange(ref _OnSelectedItem,
														  newSelEvt, itemSelected),
						itemSelected));
			}
			remove {
				// Don't let two threads try to assign a new value simultaneously by spinning in a loop
				// until no other thread has modified the field.
				SelectEventHandler itemSelected;
				SelectEventHandler newSelEvt;
				do {
					// We want to modify the existing value so we have to get it and
					// store off a copy of it so we can determine if another thread
					// has modified it since we want to retain that modification.
					itemSelected = _OnSelectedItem;
					newSelEvt = (SelectEventHandler) Delegate.Remove(itemSelected, value);

					// Because CompareExchange is passed the existing value as an argument when we
					// change the field, the CompareExchange will only allow the change to succeed
					// if another thread has not changed the value already.
					// It returns a reference to the original value so we use a loop to make sure
					// we retain any changes made by an external thread.
				} while (
					// If our thread succeeded in changing the values, stop looping.
					!ReferenceEquals(
						Interlocked.CompareExchange(ref _OnSelectedItem,
														  newSelEvt, itemSelected),
						itemSelected));
			}
		}

		#endregion

		#region Methods: Private

		/// <summary>
		/// Prefixes the converted enum text with "Norlelia.SchemaType.", producing a JavaScript
		/// member reference that is spliced unquoted into the generated module templates.
		/// </summary>
		private static string GetJavaScriptSchemaType(ClientUnitSchema schema) {
			return "Norlelia.SchemaType." + StringUtilities.ToJavaScriptEnumStyle(schema.SchemaType.ToString());
		}

		/// <summary>
		/// Runs action only when item is a T, passing the typed item and that group's collection.
		/// Callers call it once per group collection, so only the groups whose element type matches
		/// the runtime item react. A null item matches nothing, because the as-cast yields null.
		/// </summary>
		private static void ApplyIfObjectIsAppropriate<T>(Core.MetaItem item, Collection<T> collection,
				Action<T, Collection<T>> action) where T: MetaItem {
			var curItem = item as T;
			if (curItem != null) {
				action(curItem, collection);
			}
		}

		/// <summary>
		/// Variant for adding items. When item is null the decision falls to typeCheckerIfNull,
		/// which is a group-name test, and action then receives null cast to T. When item is not
		/// null it must be a T, and the predicate is ignored.
		/// </summary>
		private static void ApplyIfObjectIsAppropriate<T>(Core.MetaItem item, Collection<T> collection,
			Func<bool> typeCheckerIfNull, Action<T, Collection<T>> action) where T : MetaItem {
			if (item == null ? typeCheckerIfNull() : item is T) {
				action((T) item, collection);
			}
		}

		/// <summary>
		/// Swaps selectedItem with one partner in itemsCollection and returns that partner, or
		/// returns null when no swap happens. Both slots are overwritten, so the count and the
		/// order of all other items stay the same. For example, [A,B,C] with B moved Below and no
		/// explicit target becomes [A,C,B] and returns C.
		/// </summary>
		private static MetaItem MoveItem<T>(T selectedItem, Guid parentId, 
				ClientUnitSchema schema, ItemMovePosition position, IList<T> itemsCollection) where T : MetaItem {
			int index;
			MetaItem parentItem = null;
			// An explicit target UId names the swap partner directly. If that UId is not found in
			// the schema, the partner falls back to the last item in the collection and the
			// position is forced to Below.
			if (!GuidUtilities.IsEmpty(parentId)) {
				parentItem = (MetaItem) schema.FindItemByUId(parentId);
				if (parentItem == null)
				{
					position = ItemMovePosition.Below;
					index = itemsCollection.Count - 1;
					parentItem = itemsCollection[index];
				}
				// The selected item's own index is needed for the swap in both branches, so it is
				// read after the fallback has used the variable.
				index = itemsCollection.IndexOf(selectedItem);
			} else {
				index = itemsCollection.IndexOf(selectedItem);
			}
			// Without an explicit partner, the neighbour in the requested direction is chosen.
			// Above needs an index of at least 1, so the first item (0) or an item missing from
			// the list (-1) makes the method return null and the caller do nothing.
			if (parentItem == null) {
				if (position == ItemMovePosition.Above) {
					if (index < 1) {
						return null;
					}
					parentItem = itemsCollection[index - 1];
				} else if (position == ItemMovePosition.Below) {
					// Below takes the next slot. Selecting B in [A,B,C] picks C.
					parentItem = itemsCollection[index + 1];
				}
			}
			// Writing both indexes completes the swap in place.
			var parentItemIndex = itemsCollection.IndexOf((T) parentItem);
			itemsCollection[parentItemIndex] = selectedItem;
			itemsCollection[index] = (T) parentItem;
			return parentItem;
		}

		/// <summary>
		/// Builds the tree row for a group node. Its UId comes from MetaUtilities for this schema
		/// and property name rather than from Guid.NewGuid. The row's parent is the schema root,
		/// and TypeName stores the property name. Callers read the UId back from the row to parent
		/// the group's items. propertyName must name a public schema property that also has a
		/// descriptor in DesignItemDescriptor, because both lookups are dereferenced.
		/// </summary>
		private Entity GetNodeRow(string propertyName)
		{
			Entity entity = SchemaDataSource.CreateRow(true);
			Guid uid = MetaUtilities.GetObjectPropertyUId(Schema, propertyName);
			var propertyUId = uid.ToString();
			PropertyInfo property = Schema.GetType().GetProperty(propertyName);
			DesignModePropertyDescriptor propertyDescriptor = DesignItemDescriptor.Properties.FindByName(propertyName);
			// In Name caption mode the node shows the property name. Otherwise it shows the
			// descriptor's localized caption, falling back to the property name when that caption
			// is null or empty.
			var caption = Settings.StructureCaptionMode == StructureCaptionMode.Name ? property.Name :
				!LocalizableString.IsNullOrEmpty(propertyDescriptor.Caption) ? propertyDescriptor.Caption.Value : property.Name;
			entity.SetColumnValue("UId", propertyUId);
			entity.SetColumnValue("Name", property.Name);
			entity.SetColumnValue("Caption", caption);
			entity.SetColumnValue("ParentId", Schema.UId.ToString());
			entity.SetColumnValue("TypeName", propertyName);
			return entity;
		}

		/// <summary>
		/// Bulk initialization passes loadRows false and adds many rows without reloading. Adding a
		/// single item passes true, so SchemaDataSource.LoadRows runs right after the new row is
		/// added.
		/// </summary>
		private void AddSchemaDataSourceRow(MetaItem schemaUsing, Guid parentUId, bool loadRows) {
			Entity entity = CreateSchemaDataSourceRow(schemaUsing, parentUId);
			SchemaDataSource.Add(entity);
			if (loadRows) {
				SchemaDataSource.LoadRows();
			}
		}

		private void InitializeSchemaDataSource(ClientUnitSchema schema) {
			// регион локальных строк
			Entity localizableStringEntity = GetNodeRow(LocalizableStringsGroup);
			var localizableStringEntityUId = new Guid(localizableStringEntity.GetColumnValue("UId").ToString());
			SchemaDataSource.Add(localizableStringEntity);
			// CreatedInSchemaUId is compared with RealUId, not UId, to tell items defined in this
			// schema from inherited ones.
			Guid schemaUId = schema.RealUId;
			foreach (SchemaLocalizableString item in schema.LocalizableStrings) {
				AddSchemaDataSourceRow(item, localizableStringEntityUId, false);
			}
			Entity dependenciesEntity = GetNodeRow(DependenciesGroup);
			var dependenciesEntityUId = new Guid(dependenciesEntity.GetColumnValue("UId").ToString());
			SchemaDataSource.Add(dependenciesEntity);

			foreach (ClientUnitSchemaDependency item in schema.Dependencies) {
				// When the connection hides parent elements, dependencies created in another
				// schema get no row, so only this schema's own dependencies appear under the node.
				if (!AppConnection.ShowClientUnitSchemaParentElements && item.CreatedInSchemaUId != schemaUId) {
					continue;
				}
				AddSchemaDataSourceRow(item, dependenciesEntityUId, false);
			}
			Entity imagesEntity = GetNodeRow(ImagesGroup);
			var imagesEntityUId = new Guid(imagesEntity.GetColumnValue("UId").ToString());
			SchemaDataSource.Add(imagesEntity);
			foreach (ImageListSchemaItem item in schema.Images) {
				AddSchemaDataSourceRow(item, imagesEntityUId, false);
			}
			switch (schema.SchemaType)
			{
				case ClientUnitSchemaType.Model:
				case ClientUnitSchemaType.View:
				case ClientUnitSchemaType.ViewModel:
				// Model, View and ViewModel share one template. It is a composite format string:
				// doubled braces become literal braces, and {0} to {5} are placeholders. {0} names
				// both the module and its Resources dependency, and {1} becomes the body of
				// schemaDifferences.
				schema.AutogeneratedCode = "define('{0}Structure', ['{0}Resources'], function(resources) {{" +
						"return {{" + "schemaUId:'{2}'," + "schemaName:'{3}'," + "parentSchemaUId:'{4}'," + "extendParent:{5}," +
						"type:" + GetJavaScriptSchemaType(schema) + "," + "entitySchema:''," + "name:''," + "extend:'Norlelia.model.BaseViewModel'," + "schema:{{" + "leftPanel:[]," + "rightPanel:[]," +
						"actions:[]," + "analytics:[]" + "}}," + "methods:{{}}," + "controlsConfig:{{}}," + "customBindings:{{}}," +
						"bindings:{{}}," + "schemaDifferences:function(){{\n{1}\n}}" + "}};"+ "}});";
					break;
				case ClientUnitSchemaType.Collection:
					// The Messages node exists only for Collection schemas, so other schema types
					// show no Messages group even if their Messages collection has entries.
					Entity entity = GetNodeRow(MessagesGroup);
					var entityUId = new Guid(entity.GetColumnValue("UId").ToString());
					SchemaDataSource.Add(entity);
					foreach (ClientUnitSchemaMessage item in schema.Messages) {
						// The same parent-element filter as dependencies applies here, keyed on
						// the message's CreatedInSchemaUId.
						if (!AppConnection.ShowClientUnitSchemaParentElements && item.CreatedInSchemaUId != schemaUId) {
							continue;
						}
						AddSchemaDataSourceRow(item, entityUId, false);
					}
					break;
				case ClientUnitSchemaType.DataModel:
					// DataModel gets a shorter template with an attributes array in place of the
					// panels, actions, analytics and bindings of the view template.
					schema.AutogeneratedCode = "define('{0}Structure', ['{0}Resources'], function(resources) {{" + "return {{" +
						"schemaUId:'{2}',schemaName:'{3}',parentSchemaUId:'{4}',extendParent:{5}," + "type:" + GetJavaScriptSchemaType(schema) + "," +
						"entitySchema:''," + "name:''," + "extend:'Norlelia.model.BaseViewModel'," + "schema:{{" + "attributes:[]" + "}}," +
						"methods:{{}}," + "schemaDifferences:function(){{\n{1}\n}}" + "}};" + "}});";
					break;
			}

			// Every schema type gets a Parameters node, added after the type-specific part, so it
			// is always the last group under the root.
			Entity parametersEntity = GetNodeRow(ParametersGroup);
			var parametersEntityUId = new Guid(parametersEntity.GetColumnValue("UId").ToString());
			SchemaDataSource.Add(parametersEntity);
			foreach (ClientUnitSchemaParameter parameter in schema.Parameters) {
				if (!AppConnection.ShowClientUnitSchemaParentElements && parameter.CreatedInSchemaUId != schemaUId) {
					continue;
				}
				AddSchemaDataSourceRow(parameter, parametersEntityUId, false);
			}
		}

		/// <summary>
		/// Applies one property-grid edit and echoes the stored value back to the client. The value
		/// arrives HTML-encoded and is decoded first. The target item is resolved, the value is
		/// deserialized through the item's PropertyGridEditing descriptor and set by reflection.
		/// Image and SchemaUId edits get special handling. Listeners are then notified, and the
		/// value is serialized back for onPropertyChangedResponse.
		/// </summary>
		private void OnPropertyChanged(object sender, AjaxEventArgs e) {
			string itemId = e.ExtraParameters["itemId"];
			string propertyName = e.ExtraParameters["propertyName"];
			string value = e.ExtraParameters["propertyValue"];
			value = HttpUtility.HtmlDecode(value);
			var itemGuid = new Guid(itemId);
			// An itemId equal to Schema.UId targets the schema itself. Any other id is looked up
			// among schema items, and a miss fails on the GetType call that follows.
			bool isSchema = itemGuid.Equals(Schema.UId);
			IMetaItem selectedSchemeItem = isSchema ? (IMetaItem) Schema : Schema.FindItemByUId(itemGuid);
			DesignModeClassDescriptor descriptor = GetClassDescriptor(selectedSchemeItem.GetType(),
				DesignModeUsageType.PropertyGridEditing, selectedSchemeItem);
			DesignModePropertyDescriptor propertyDescriptor = descriptor.Properties.FindByName(propertyName);
			object propertyValue = DesignModePropertyDescriptorJsonConverter.DeserializeValue(UserConnection,
				propertyDescriptor, selectedSchemeItem, value);
			// The change event carries the decoded raw string, not the deserialized value.
			var e2 = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.PropertyChanged,
				ProperyName = propertyName,
				ProperyValue = value
			};
			e2.Items.Add(selectedSchemeItem);
			if (String.Equals(propertyName, "Image")) {
				// An Image edit has three outcomes. The localized "not set" text clears the image,
				// an uploaded file replaces it, and a request with no file also clears it.
				if (Equals(propertyValue, new LocalizableString("Norlelia.Common", "LocalizableImage.Strings.NotSet").Value)) {
					ReflectionUtilities.SetPropertyValue(selectedSchemeItem, propertyName, null);
				} else if (Page.Request.Files.Count > 0) {
					var item = GetPostedFile();
					if (item != null) {
						string fileExtension = Path.GetExtension(item.FileName);
						// The upload is read fully into memory and decoded according to its file
						// extension. The value returned to the client is then a ControlImage
						// reference to this item in the schema's image list, not the image bytes.
						// Its cache is reset and the schema's localizable values are reinitialized
						// before the reply is built.
						NorleliaImage norleliaImage = NorleliaImage.FromStream(
							new MemoryStream(StreamUtilities.ReadAllBytes(item.InputStream)), fileExtension);
						propertyValue = new LocalizableImage(norleliaImage);
						ReflectionUtilities.SetPropertyValue(selectedSchemeItem, propertyName, propertyValue);
						propertyValue = new ControlImage {
							Source = ControlImageSource.ImageListSchema,
							SchemaUId = Schema.UId,
							ItemUId = new Guid(itemId)
						};
						((ControlImage)propertyValue).ResetCache();
						Schema.InitializeLocalizableValues();
					}
				} else {
					ReflectionUtilities.SetPropertyValue(selectedSchemeItem, propertyName, null);
				}
				// Every Image edit stamps this schema as the one that modified the item.
				ReflectionUtilities.SetPropertyValue(selectedSchemeItem, "ModifiedInSchemaUId", Schema.UId);
			} else {
				ReflectionUtilities.SetPropertyValue(selectedSchemeItem, propertyName, propertyValue);
				// Among all other properties, only Value edits stamp ModifiedInSchemaUId.
				if (string.Equals(propertyName, "Value")) {
					ReflectionUtilities.SetPropertyValue(selectedSchemeItem, "ModifiedInSchemaUId", Schema.UId);
				}
			}
			// A SchemaUId edit also records which manager owns the referenced schema.
			// ClientUnitSchemaManager is searched first, then EntitySchemaManager. If neither has
			// it, InvalidOperationException is thrown after the property has already been set.
			// value must parse as a Guid.
			if (string.Equals(propertyName, "SchemaUId")) {
				SchemaManagerProvider schemaManagerProvider = UserConnection.Workspace.SchemaManagerProvider;
				bool found = false;
				foreach (var managerName in new[] { "ClientUnitSchemaManager", "EntitySchemaManager" }) {
					ISchemaManager schemaManager = schemaManagerProvider.GetManager(managerName);
					if (schemaManager.FindInstanceByUId(new Guid(value)) != null) {
						ReflectionUtilities.SetPropertyValue(selectedSchemeItem, "ManagerName", schemaManager.Name);
						found = true;
						break;
					}
				}
				if (!found) {
					throw new InvalidOperationException();
				}
			}
			// Listeners are notified before the reply value is encoded and serialized.
			OnSchemaChanged(e2);
			// isString is captured before encoding. Strings and localizable strings are
			// HTML-encoded so the client can decode them as text.
			bool isString = propertyValue is string;
			if (isString || propertyValue is LocalizableString) {
				propertyValue = HttpUtility.HtmlEncode(propertyValue.ToString());
			}
			// ControlImage values use their own provider, values whose descriptor has a
			// ValuesProvider use that provider, and the rest use the generic descriptor converter.
			// The extraParameters outputs are discarded.
			if (propertyValue is ControlImage) {
				var provider = new ControlImageProvider();
				provider.SerializeValue(UserConnection, selectedSchemeItem, propertyDescriptor.PropertyInfo.PropertyType, 
					propertyValue, out propertyValue, out string extraParameters);
			} else if (propertyDescriptor.ValuesProvider != null && propertyValue != null) {
				propertyDescriptor.ValuesProvider.SerializeValue(UserConnection, selectedSchemeItem, propertyDescriptor.PropertyInfo.PropertyType, 
					propertyValue, out propertyValue, out string extraParameters);
			} else {
				propertyValue = DesignModePropertyDescriptorJsonConverter.SerializeValue(propertyDescriptor.PropertyType, 
					propertyDescriptor.ExtendedPropertyType, propertyValue);
			}
			// Non-string values are serialized to JSON text here. The final Serialize in the reply
			// then wraps that text as a JSON string literal, so the client receives JSON inside a
			// string.
			if (!isString) {
				propertyValue = Json.Json.Serialize(propertyValue);
			}
			// Body, Less and SchemaDifferences edits also refresh dedicated client variables. The
			// serialized value is inserted directly as a JavaScript expression and HTML-decoded on
			// the client.
			if (String.Equals(propertyName, "Body")) {
				ScriptManager.AddScript("codeText = Ext.util.Format.htmlDecode(" + propertyValue + ");");
			}
			if (String.Equals(propertyName, "Less")) {
				ScriptManager.AddScript("lessText = Ext.util.Format.htmlDecode(" + propertyValue + ");");
			}
			if (String.Equals(propertyName, "SchemaDifferences")) {
				ScriptManager.AddScript("schemaDifferences = Ext.util.Format.htmlDecode(" + propertyValue + ");");
			}
			// The single-quoted arguments pass through JavaScriptStringEncode. For a schema-level
			// edit the schema UId is sent as the item id.
			ScriptManager.AddScript("{0}.onPropertyChangedResponse('{1}', '{2}', {3});", ClientID, 
				HttpUtility.JavaScriptStringEncode(isSchema ? Schema.UId.ToString() : itemId),
				HttpUtility.JavaScriptStringEncode(propertyName), Json.Json.Serialize(propertyValue));
		}

		/// <summary>
		/// Resolves the item first, so an unknown id throws before anything changes. Then the item
		/// is removed from the schema and from the tree, and listeners are notified.
		/// </summary>
		private void OnControlRemove(object sender, AjaxEventArgs e) {
			string itemId = e.ExtraParameters["itemId"];
			MetaItem item = Schema.FindItemByUId(new Guid(itemId));
			if (item == null) {
				throw new ItemNotFoundException("ImageListSchemaItem");
			}
			Schema.RemoveItemByUId(item.UId);
			SchemaDataSource.Remove(item.UId);
			var e2 = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsRemove
			};
			e2.Items.Add(item);
			OnSchemaChanged(e2);
		}

		/// <summary>
		/// Tries the move against each group collection, and MoveItem runs for the group whose
		/// element type matches. If no swap happened, for example Above on the first item, the
		/// method returns without touching the data source or raising an event. Otherwise the tree
		/// row is moved relative to the swap partner.
		/// </summary>
		private void OnControlMove(object sender, AjaxEventArgs e) {
			string parentItemId = e.ExtraParameters["parentId"];
			string itemGuid = e.ExtraParameters["itemId"];
			string position = e.ExtraParameters["position"];
			// An empty parentId means the neighbour in the given direction is used. position must
			// be an ItemMovePosition member name, otherwise Enum.Parse throws.
			Guid parentId = string.IsNullOrEmpty(parentItemId) ? Guid.Empty : new Guid(parentItemId);
			var itemPosition = (ItemMovePosition) Enum.Parse(typeof (ItemMovePosition), position);
			Core.MetaItem selectedItem = Schema.FindItemByUId(new Guid(itemGuid));
			Core.MetaItem parentItem = null;
			ApplyIfObjectIsAppropriate(selectedItem, Schema.LocalizableStrings,
				(ls, collection) => { parentItem = MoveItem(ls, parentId, Schema, itemPosition, collection); });
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Dependencies,
				(dependency, collection) => { parentItem = MoveItem(dependency, parentId, Schema, itemPosition, collection); });
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Messages,
				(message, collection) => { parentItem = MoveItem(message, parentId, Schema, itemPosition, collection); });
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Parameters,
				(parameter, collection) => { parentItem = MoveItem(parameter, parentId, Schema, itemPosition, collection); });
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Images,
				(image, collection) => { parentItem = MoveItem(image, parentId, Schema, itemPosition, collection); });
			if (parentItem == null)
				return;
			var e2 = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsMove
			};
			e2.Items.Add(selectedItem);
			SchemaDataSource.Move(selectedItem.UId.ToString(), parentItem.UId.ToString(), itemPosition);
			OnSchemaChanged(e2);
		}

		/// <summary>
		/// Loads the property grid for a newly selected node and reports which actions are allowed.
		/// The usageType "availiable" (matched case-insensitively through ToLower) selects
		/// AvailableProperties, and any other value selects PropertiesDescription.
		/// </summary>
		private void OnSelectionChanged(object sender, AjaxEventArgs e) {
			string itemUId = e.ExtraParameters["selectedItemId"];
			string usageType = e.ExtraParameters["usageType"];
			DesignModeUsageType curUsageType = usageType.ToLower() == "availiable"
				? DesignModeUsageType.AvailableProperties
				: DesignModeUsageType.PropertiesDescription;
			string schemaUId;
			Type type;
			string typeDescriptor = Json.Json.Serialize(null);
			Core.MetaItem selectedItem;
			var eventArgs = new ClientUnitSchemaItemEventArgs();
			int itemIndex = -1;
			int itemsCount = 0;
			// Selecting the schema root disables add, delete and both moves.
			if (itemUId.Equals(Schema.UId.ToString()))
			{
				eventArgs.CanAddItem = false;
				eventArgs.CanDeleteItem = false;
				eventArgs.CanMoveUpItem = false;
				eventArgs.CanMoveDownItem = false;
				type = Schema.GetType();
				schemaUId = Schema.UId.ToString();
				selectedItem = Schema;
			}
			else {
				selectedItem = Schema.FindItemByUId(new Guid(itemUId));
				if (selectedItem != null) {
					// An item created in a different schema is inherited. It can be added to but
					// not deleted or moved.
					if (selectedItem.CreatedInSchemaUId != Schema.RealUId) {
						eventArgs.CanAddItem = true;
						eventArgs.CanDeleteItem = false;
						eventArgs.CanMoveUpItem = false;
						eventArgs.CanMoveDownItem = false;
					} else {
						// Own items can always be deleted. Their move flags are set from their
						// index further down.
						eventArgs.CanDeleteItem = true;
					}
					type = selectedItem.GetType();
					schemaUId = selectedItem.UId.ToString();
				}
				else {
					// An unknown id still gets a reply with an empty descriptor. The property grid
					// is cleared and subscribers receive the default flags before returning.
					ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', {3});",
						ClientID, itemUId, null, typeDescriptor);
					PropertyDataSource.Clear();
					if (_OnSelectedItem != null) {
						_OnSelectedItem(this, eventArgs);
					}
					return;
				}
			}
			ApplyIfObjectIsAppropriate(selectedItem, Schema.LocalizableStrings,
				(ls, collection) => { itemIndex = collection.IndexOf(ls);  itemsCount = collection.Count; });
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Dependencies,
				(dependency, collection) => { itemIndex = collection.IndexOf(dependency); itemsCount = collection.Count;});
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Messages,
				(message, collection) => { itemIndex = collection.IndexOf(message); itemsCount = collection.Count;});
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Parameters,
				(parameter, collection) => { itemIndex = collection.IndexOf(parameter); itemsCount = collection.Count;});
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Images,
				(image, collection) => { itemIndex = collection.IndexOf(image); itemsCount = collection.Count;});
			// itemsCount stays 0 when the selection belongs to no group collection, such as the
			// schema root, so both moves are off. For own items, index 2 of 3 gives up true and
			// down false. Inherited items keep the false flags set above.
			if (itemsCount == 0) {
				eventArgs.CanMoveUpItem = false;
				eventArgs.CanMoveDownItem = false;
			} else if (selectedItem.CreatedInSchemaUId == Schema.RealUId) {
				eventArgs.CanMoveUpItem = itemIndex > 0;
				eventArgs.CanMoveDownItem = itemIndex < (itemsCount - 1);
			}
			if (_OnSelectedItem != null) {
				_OnSelectedItem(this, eventArgs);
			}
			DesignModeClassDescriptor classDescriptor = GetClassDescriptor(type, curUsageType, selectedItem);
			// requireTypeDescriptor must be "true" or "false" for bool.Parse. When it is set, the
			// two UId value providers receive this schema's PackageUId in their ExtraParameters
			// before the descriptor is serialized.
			var requireTypeDescriptor = bool.Parse(e.ExtraParameters["requireTypeDescriptor"]);
			if (requireTypeDescriptor) {
				foreach (DesignModePropertyDescriptor propertyDescriptor in classDescriptor.Properties) {
					if (propertyDescriptor.ValuesProvider != null) {
						Dictionary<string, string> extraParameters = propertyDescriptor.ValuesProvider.ExtraParameters;
						if (propertyDescriptor.ValuesProvider is DesignModeManagerExceptedUIdValuesProvider ||
							propertyDescriptor.ValuesProvider is EntitySchemaManagerUIdValuesProvider) {
							extraParameters["PackageUId"] = Schema.PackageUId.ToString();
						}
					}
				}
			}
			// Only one parameter may be the result. When another parameter already has IsResult,
			// the flag becomes read-only for this non-result parameter.
			if (type == typeof(ClientUnitSchemaParameter) &&
					!((ClientUnitSchemaParameter)selectedItem).IsResult) {
				foreach (var parameter in Schema.Parameters) {
					if (parameter.IsResult) {
						DesignModePropertyDescriptor designItem = classDescriptor.Properties.GetByName("IsResult");
						designItem.IsReadOnly = true;
						break;
					}
				}
			}
			typeDescriptor = requireTypeDescriptor ? GetSerializedDescriptor(classDescriptor) 
				: Json.Json.Serialize(null);
			// The reply names the class type so the client can pick its editors.
			// LoadPropertyValues then fills the grid rows.
			ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', '{3}', {4});", ClientID, 
				schemaUId, itemUId, classDescriptor.ClassType.Name, typeDescriptor);
			LoadPropertyValues(selectedItem, classDescriptor);
		}

		private string GetSerializedDescriptor(DesignModeClassDescriptor descriptor) {
			return Json.Json.Serialize(descriptor, new DesignModeClassDescriptorJsonConverter(UserConnection));
		}

		/// <summary>
		/// Returns the first parameter whose caption value matches exactly, skipping parameters
		/// without a caption. Returns null when none match.
		/// </summary>
		private ClientUnitSchemaParameter FindParameterByCaption(string caption) {
			foreach (var schemaParameter in Schema.Parameters) {
				if (schemaParameter.Caption != null && schemaParameter.Caption.Value == caption) {
					return schemaParameter;
				}
			}
			return null;
		}

		/// <summary>
		/// The root row has a null ParentId, which puts it at the top of the ParentId hierarchy.
		/// Group nodes point to Schema.UId.
		/// </summary>
		private void InitializeDesignerClientUnitSchema() {
			Entity schemaEntity = SchemaDataSource.CreateRow(true);
			schemaEntity.SetColumnValue("UId", Schema.UId);
			schemaEntity.SetColumnValue("Name", Schema.Name);
			schemaEntity.SetColumnValue("Caption", GetCaption(Schema));
			schemaEntity.SetColumnValue("ParentId", null);
			schemaEntity.SetColumnValue("TypeName", "ClientUnitSchema");
			SchemaDataSource.Add(schemaEntity);
		}

		/// <summary>
		/// Creates an item with a fresh UId, appends it to the collection and adds its tree row
		/// under parentUId, loading rows immediately.
		/// </summary>
		private MetaItem AddClientUnitSchemaMetaItem<T>(Guid parentUId, ICollection<T> items) where T : MetaItem, new()
		{
			T item = new T {UId = Guid.NewGuid()};
			items.Add(item);
			AddSchemaDataSourceRow(item, parentUId, true);
			return item;
		}

		/// <summary>
		/// New parameters default to the "Text" data value type, taken from the connection's
		/// DataValueTypeManager.
		/// </summary>
		private MetaItem AddClientUnitSchemaParameter(Guid parentUId, ICollection<ClientUnitSchemaParameter> items) {
			var item = new ClientUnitSchemaParameter {
				UId = Guid.NewGuid(),
				DataValueTypeManager = UserConnection.DataValueTypeManager,
				DataValueTypeUId = UserConnection.DataValueTypeManager.GetItemByName("Text").UId
			};
			items.Add(item);
			AddSchemaDataSourceRow(item, parentUId, true);
			return item;
		}

		/// <summary>
		/// Adding directly under the schema root is ignored. If parentId names an existing schema
		/// item, that item's type selects the collection and the row is parented under the parentId
		/// from the JSON data. If nothing is found, parentId is a group node: the typeName from the
		/// data selects the collection, and the row goes under that node. If no collection matched,
		/// nothing is raised or selected.
		/// </summary>
		private void OnItemsAdd(object sender, AjaxEventArgs e) {
			var parentItemUId = new Guid(e.ExtraParameters["parentId"]);
			if (parentItemUId == Schema.UId) {
				return;
			}
			var parameters = (JObject)Json.Json.Deserialize(e.ExtraParameters["data"]);
			// Values in the JSON data come back as JSON text, so surrounding quotes are trimmed
			// before they are compared or parsed.
			string itemTypeName = parameters.Property("typeName").Value.ToString().Trim('"');
			string parentId = parameters.Property("parentId").Value.ToString().Trim('"');
			MetaItem parentItem = Schema.FindItemByUId(parentItemUId);
			var parentGuid = parentItem == null ? parentItemUId : new Guid(parentId);
			MetaItem addedItem = null;
			ApplyIfObjectIsAppropriate(parentItem, Schema.LocalizableStrings, () => (itemTypeName == LocalizableStringsGroup),
				(localizableString, collection) => { addedItem = AddClientUnitSchemaMetaItem(parentGuid, collection); });
			ApplyIfObjectIsAppropriate(parentItem, Schema.Dependencies, () => (itemTypeName == DependenciesGroup),
				(dependency, collection) => { addedItem = AddClientUnitSchemaMetaItem(parentGuid, collection); });
			ApplyIfObjectIsAppropriate(parentItem, Schema.Messages, () => (itemTypeName == MessagesGroup),
				(message, collection) => { addedItem = AddClientUnitSchemaMetaItem(parentGuid, collection); });
			ApplyIfObjectIsAppropriate(parentItem, Schema.Parameters, () => (itemTypeName == ParametersGroup),
				(parameter, collection) => { addedItem = AddClientUnitSchemaParameter(parentGuid, collection); });
			ApplyIfObjectIsAppropriate(parentItem, Schema.Images, () => (itemTypeName == ImagesGroup),
				(image, collection) => { addedItem = AddClientUnitSchemaMetaItem(parentGuid, collection); });
			if (addedItem == null) {
				return;
			}
			var e2 = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsAdd
			};
			e2.Items.Add(addedItem);
			OnSchemaChanged(e2);
			// After notifying listeners, the new item is selected so its properties open in the
			// grid.
			SelectItem(parentId, addedItem.UId.ToString());
		}

		/// <summary>
		/// Builds a JavaScript object literal by plain concatenation. parentId is the schema UId,
		/// or empty when there is no schema. dragDropMode is always empty, and clientId comes from
		/// the item's existing tree row.
		/// </summary>
		private string GetCreateControlConfig(ImageListSchemaItem item, int position, PageSchemaControlType controlType) {
			string dragDropMode = String.Empty;
			var schemaUId = Schema != null ? Schema.UId.ToString() : String.Empty;
			return string.Concat("{parentId:'", schemaUId, "',Name:'", item.Name, "'," + "clientId:'", GetImageListSchemaItemClientId(item.UId), "'," +
				"id:'", item.UId.ToString(), "'," + "constructor:", controlType.InstanceOf, "," + "index:", position, "," + "dragDropMode:'", dragDropMode, "'," +
				"listenersConfig:\"\",caption:'", GetCaption(item), "'" + "}");
		}

		/// <summary>
		/// Linear scan over the tree rows. The UId column must hold a Guid, and an id with no row
		/// throws ItemNotFoundException.
		/// </summary>
		private string GetImageListSchemaItemClientId(Guid uid) {
			foreach (Entity item in SchemaDataSource.Rows) {
				if ((Guid)item.GetColumnValue("UId") == uid) {
					return item.GetColumnValue("ClientId").ToString();
				}
			}
			throw new ItemNotFoundException();
		}

		/// <summary>
		/// When the schema extends its parent, IncludeDependenciesSource becomes read-only.
		/// Descriptors without that property are left alone.
		/// </summary>
		private void SetIncludeDependenciesSourcePropertyReadOnly(ClientUnitSchema schema, DesignModeClassDescriptor descriptor) {
			DesignModePropertyDescriptor includeDependenciesSource = descriptor.Properties.FindByName("IncludeDependenciesSource");
			if (includeDependenciesSource != null) {
				includeDependenciesSource.IsReadOnly = schema.ExtendParent;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Makes ParentId the hierarchy column, typed Guid and hidden, which is what every row
		/// builder in this class fills.
		/// </summary>
		protected override void InitializeSchemaDataSourceHierarchicalColumn()
		{
			DataSourceStructure sourceStructure = SchemaDataSource.DefStructure;
			sourceStructure.HierarchicalColumnName = "ParentId";
			var manager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var parentIdStructureColumn = new DataSourceStructureColumn {
				Name = "ParentId", 
				DataValueType = manager.GetInstanceByName("Guid"), 
				Caption = "Родитель", 
				IsVisible = false
			};
			sourceStructure.AddColumn(parentIdStructureColumn);
		}

		/// <summary>
		/// Client scripts are registered only on full page loads. Browsers reporting MSIE 8 get the
		/// designer scripts but not the jshint files.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (Ext.IsAjaxRequest) {
				return;
			}
			ScriptManager.RegisterClientScriptIncludeInternal(typeof(ClientUnitSchemaDesignModeManager), "rm=Norlelia.UI.WebControls&r=schemadesignmodemanager.js");
			ScriptManager.RegisterClientScriptIncludeInternal("rm=Norlelia.UI.WebControls&r=clientUnitSchemaDesigner.js");
			string userAgent = HttpContext.Current.Request.UserAgent;
			if (!string.IsNullOrEmpty(userAgent) && userAgent.Contains("MSIE 8")) {
				return;
			}
			ScriptManager.RegisterClientScriptIncludeInternal("rm=Norlelia.UI.WebControls&r=jshint.js");
			ScriptManager.RegisterClientScriptIncludeInternal("rm=Norlelia.UI.WebControls&r=jshintoptions.js");
		}

		/// <summary>
		/// Инициализирует AJAX-события контрола.
		/// </summary>
		protected override void InitializeInternalAjaxEvents() {
			// Each parameter name must match the key its handler reads from e.ExtraParameters. A
			// name missing here means the handler's lookup finds no value.
			base.InitializeInternalAjaxEvents();
			AjaxEvents.ItemsAdd.Event += OnItemsAdd;
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("parentId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("data", "data", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.Event += OnPropertyChanged;
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyName", "propertyName", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyValue", "propertyValue", ParameterMode.Raw));
			AjaxEvents.ItemRemove.Event += OnControlRemove;
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("parentItemId", "parentItemId", ParameterMode.Raw));
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("parentPropertyId", "parentPropertyId", ParameterMode.Raw));
			AjaxEvents.ItemMove.Event += OnControlMove;
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("parentId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.Event += OnSelectionChanged;
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("selectedItemId", "selectedItemId", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("requireTypeDescriptor", "requireTypeDescriptor", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("usageType", "usageType", ParameterMode.Raw));
		}

		/// <summary>
		/// Uses the Caption in the current culture, then the string's own Value in that culture,
		/// then the item's Name. Caption must be a LocalizableString property.
		/// </summary>
		protected virtual string GetCaption(SchemaLocalizableString item) {
			var itemCaption = (LocalizableString) ReflectionUtilities.GetPropertyValue(item, "Caption");
			string displayEnumNameUI = itemCaption.GetCultureValue(GeneralResourceStorage.CurrentCulture, false);
			if (StringUtilities.IsNotNullOrEmpty(displayEnumNameUI)) {
				return displayEnumNameUI;
			}
			var itemValue = item.Value.GetCultureValue(GeneralResourceStorage.CurrentCulture, false);
			return StringUtilities.IsNotNullOrEmpty(itemValue) ? itemValue : item.Name;
		}

		/// <summary>
		/// Получает название пункта дизайнера.
		/// </summary>
		/// <param name="item">Пункт дизайнера.</param>
		protected virtual string GetCaption(MetaItem item) {
			// Name mode always shows names. Otherwise localizable strings use their own overload,
			// and SchemaUsing items show their Name.
			if (Settings.StructureCaptionMode == StructureCaptionMode.Name) {
				return item.Name;
			}
			var schemaLocalizableString = item as SchemaLocalizableString;
			if (schemaLocalizableString != null) {
				return GetCaption(schemaLocalizableString);
			}
			if (item is SchemaUsing) {
				return item.Name;
			}
			LocalizableString itemCaption;
			// Items without a readable Caption property fall back to Name. Any exception from the
			// reflection call is swallowed for this purpose.
			try {
				itemCaption = (LocalizableString) ReflectionUtilities.GetPropertyValue(item, "Caption");
			} catch {
				return item.Name;
			}
			if (itemCaption == null) {
				return item.Name;
			}
			string caption = itemCaption.GetCultureValue(GeneralResourceStorage.CurrentCulture, false);
			return StringUtilities.IsNotNullOrEmpty(caption) ? caption : item.Name;
		}

		protected virtual string GetCaption(ClientUnitSchema schema) {
			if (Settings.StructureCaptionMode == StructureCaptionMode.Name) {
				return schema.Name;
			}
			// The schema's Caption must not be null. An empty caption value falls back to Name.
			return string.IsNullOrEmpty(schema.Caption.Value) ? schema.Name : schema.Caption.Value;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Производит инициализацию контрола.
		/// </summary>
		/// <remarks>
		/// Производит предварительную инициализацию контрола. Данный метод вызывается
		/// после создании контрола, перед выполнением PreRender-события страницы.
		/// Для повторной загрузки контрола необходимо динамически создать тот же тип
		/// контрола с теми же параметрами.
		/// </remarks>
		public override void Initialize() {
			base.Initialize();
			// AJAX postbacks stop after base initialization. Only full page loads attach the
			// client handler for property grid changes.
			if (Ext.IsAjaxRequest) {
				return;
			}
			PropertyDataSource.AjaxEvents.DataChanged.OnClientEvent = string.Format(
				"{0}.onPropertyDataSourceDataChanged(row, columnName);", ClientID);
		}

		/// <summary>
		/// Получает класс описания указанного метаобъекта.
		/// </summary>
		/// <param name="type">Тип метаобъекта, для которого требуется получить класс описания.</param>
		/// <param name="usageType">Тип структурных элементов, которые требуется получить из класса описания.</param>
		/// <param name="item">Метаобъект Schema, для которого требуется получить класс описания.</param>
		public override DesignModeClassDescriptor GetClassDescriptor(Type type, DesignModeUsageType usageType, IMetaItem item) {
			// Adds client-unit rules to the base descriptor. ParentSchemaUId is required when
			// UseExtendParentEditMode is on. It is read-only for Module schemas, or when the
			// schema extends an existing parent.
			DesignModeClassDescriptor descriptor = base.GetClassDescriptor(type, usageType, item);
			var schema = item as ClientUnitSchema;
			if (schema != null) {
				SetIncludeDependenciesSourcePropertyReadOnly(schema, descriptor);
				var parentSchemaUId = descriptor.Properties.FindByName("ParentSchemaUId");
				if (parentSchemaUId != null) {
					parentSchemaUId.IsRequired = UseExtendParentEditMode;
					parentSchemaUId.IsReadOnly = schema.SchemaType == ClientUnitSchemaType.Module || 
						schema.ExtendParent && schema.ParentSchema != null;
				}
			}
			// This check reads the manager's own Schema, not item. A Collection schema that does
			// not extend its parent exposes DenyExtending in the property grid.
			if (Schema != null && Schema.SchemaType == ClientUnitSchemaType.Collection &&
				Schema.ExtendParent == false) {
				DesignModePropertyDescriptor property = descriptor.Properties.FindByName("DenyExtending");
				if (property != null) {
					property.UsageType = DesignModeUsageType.PropertyGridEditing;
				}
			}
			return descriptor;
		}

		/// <summary>
		/// Инициализирует хранилище данных метаобъекта Schema.
		/// </summary>
		/// <remarks>
		/// Инициализирует таблицу хранилища значением свойств класса Schema.
		/// </remarks>
		public void InitializeSchemaDataSource() {
			// The order matters: clearing first avoids duplicate rows, and the root row must exist
			// before the group nodes that point to Schema.UId.
			SchemaDataSource.Clear();
			InitializeDesignerClientUnitSchema();
			InitializeSchemaDataSource(Schema);
		}

		public void InitializeSchemaDataSourceDefStructure(ClientUnitSchema source) {
			InitializeSchemaDataSourceDefStructure();
		}

		/// <summary>
		/// Inserts the image at position in Images. Its row is parented to the schema root and
		/// inserted at Below with no anchor, then rows are reloaded. The client index sent is
		/// position * 2, so position 3 gives index 6.
		/// </summary>
		public void AddImage(int position, PageSchemaControlType controlType)
		{
			var image = new ImageListSchemaItem { UId = Guid.NewGuid() };
			Schema.Images.Insert(position, image);
			Entity entity = CreateSchemaDataSourceRow(image, Schema.UId);
			SchemaDataSource.Insert(entity, null, ItemMovePosition.Below);
			SchemaDataSource.LoadRows();
			string config = GetCreateControlConfig(image, position * 2, controlType);
			ScriptManager.AddScript(ClientID + ".onControlsAddResponse(" + config + ");");
		}

		/// <summary>
		/// Moves an item to position inside its own group collection. Listeners are notified before
		/// the schema changes. The item is removed and then reinserted, and the client receives the
		/// selection flags, a select call and onControlMoveResponse.
		/// </summary>
		public void MoveClientUnitSchemaItem(Guid parentUId, Guid itemUId, Guid targetItemUId, int position)
		{
			MetaItem selectedItem = Schema.FindItemByUId(itemUId);
			int itemIndex = 0, itemsCount = 0;
			ApplyIfObjectIsAppropriate(selectedItem, Schema.LocalizableStrings,
				(ls, collection) =>
				{
					itemIndex = collection.IndexOf(ls);
					itemsCount = collection.Count;
				});
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Dependencies,
				(dependency, collection) =>
				{
					itemIndex = collection.IndexOf(dependency);
					itemsCount = collection.Count;
				});
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Messages,
				(message, collection) =>
				{
					itemIndex = collection.IndexOf(message);
					itemsCount = collection.Count;
				});
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Parameters,
				(parameter, collection) =>
				{
					itemIndex = collection.IndexOf(parameter);
					itemsCount = collection.Count;
				});
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Images,
				(image, collection) =>
				{
					itemIndex = collection.IndexOf(image);
					itemsCount = collection.Count;
				});
			// Clamps position to the last valid index: count 3 with position 5 gives 2, and count
			// 0 gives 0.
			if (position >= itemsCount) {
				position = Math.Max(itemsCount - 1, 0);
			}
			var arguments = new SchemaChangedEventArgs { Cause = SchemaChangeCause.ItemsMove };
			arguments.Items.Add(selectedItem);
			OnSchemaChanged(arguments);
			// The direction compares the original index with the target index. Index 4 to 1 gives
			// Above, while 1 to 3 or an equal index gives Below.
			var currentItemPosition = itemIndex > position ? ItemMovePosition.Above : ItemMovePosition.Below;
			// After removal, positions refer to the shortened list. A clamped position of count
			// minus 1 equals the new count, so the insert appends.
			Schema.RemoveItemByUId(selectedItem.UId);
			// Dropping on the schema root appends to the end of the item's group: position becomes
			// the count after removal.
			if (targetItemUId == Schema.UId) {
				currentItemPosition = ItemMovePosition.Append;
				ApplyIfObjectIsAppropriate(selectedItem, Schema.LocalizableStrings,
					(ls, col) => { position = col.Count; });
				ApplyIfObjectIsAppropriate(selectedItem, Schema.Dependencies,
					(dep, col) => { position = col.Count; });
				ApplyIfObjectIsAppropriate(selectedItem, Schema.Messages,
					(message, col) => { position = col.Count; });
				ApplyIfObjectIsAppropriate(selectedItem, Schema.Parameters,
					(parameter, col) => { position = col.Count; });
				ApplyIfObjectIsAppropriate(selectedItem, Schema.Images,
					(image, col) => { position = col.Count; });
			}			
			ApplyIfObjectIsAppropriate(selectedItem, Schema.LocalizableStrings, (ls, col) => { col.Insert(position, ls); });
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Dependencies, (dep, col) => { col.Insert(position, dep); });
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Messages, (message, col) => { col.Insert(position, message); });
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Parameters, (p, col) => { col.Insert(position, p); });
			ApplyIfObjectIsAppropriate(selectedItem, Schema.Images, (image, col) => { col.Insert(position, image); });

			// The row must already exist in SchemaDataSource, since its ClientId is read without a
			// null check.
			Entity entity = SchemaDataSource.Rows.Find("UId", selectedItem.UId);
			var itemClientId = entity.GetColumnValue("ClientId").ToString();
			var eventArg = new ClientUnitSchemaItemEventArgs {
				CanMoveUpItem = false,
				CanMoveDownItem = false
			};
			// The move flags use the index from before the move, not the item's new slot.
			if (itemsCount == 0) {
				eventArg.CanMoveUpItem = false;
				eventArg.CanMoveDownItem = false;
			} else 	{
				eventArg.CanMoveUpItem = itemIndex > 0;
				eventArg.CanMoveDownItem = itemIndex < (itemsCount - 1);
			}
			eventArg.CanDeleteItem = true;
			if (_OnSelectedItem != null) {
				_OnSelectedItem(this, eventArg);
			}
			SelectItem(string.Empty, itemClientId);
			ScriptManager.AddScript("{0}.onControlMoveResponse('{1}', '{2}', {3}, '{4}', '{5}');", ClientID, parentUId,
				itemUId, position, targetItemUId, currentItemPosition);
		}

		/// <summary>
		/// TypeName is the runtime class name, unlike group nodes, which store the property name.
		/// Caption goes through the virtual GetCaption(MetaItem), which dispatches localizable
		/// strings to their own overload.
		/// </summary>
		public Entity CreateSchemaDataSourceRow(MetaItem item, Guid parentUId) {
			Entity entity = SchemaDataSource.CreateRow(true);
			entity.SetColumnValue("UId", item.UId);
			entity.SetColumnValue("Name", item.Name);
			entity.SetColumnValue("Caption", GetCaption(item));
			entity.SetColumnValue("ParentId", parentUId);
			entity.SetColumnValue("TypeName", item.GetType().Name);
			return entity;
		}

#pragma warning disable 1591
		/// <summary>
		/// Defines the source code log grid: a hidden UId primary column followed by Position,
		/// Code, Description and Type. All columns are Text, and Position and Type have width 10.
		/// </summary>
		public void InitializeSourceCodeLogDataSourceDefStructure(VirtualDataSource logDataSource) {
#pragma warning restore 1591
			DataSourceStructure sourceStructure = logDataSource.DefStructure;
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			sourceStructure.PrimaryColumnName = "UId";
			DataSourceStructureColumn dataSourceStructureColumnPrimaryColumn = new DataSourceStructureColumn {
				Name = "UId", ValueColumnName = "UId", DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = new LocalizableString("Norlelia.WebApp.ClientUnitSchemaDesigner",
							"SourceCodeLog.SourceCodeLogGrid.UId.Caption"), IsVisible = false
			};
			sourceStructure.AddColumn(dataSourceStructureColumnPrimaryColumn);
			DataSourceStructureColumn dataSourceStructureColumn = new DataSourceStructureColumn {
				Name = "Position", ValueColumnName = "Position", DataValueType = dataValueTypeManager.GetInstanceByName("Text"), Width = 10,
				Caption = new LocalizableString("Norlelia.WebApp.ClientUnitSchemaDesigner",
							"SourceCodeLog.SourceCodeLogGrid.Position.Caption")
			};
			sourceStructure.AddColumn(dataSourceStructureColumn);
			dataSourceStructureColumn = new DataSourceStructureColumn {
				Name = "Code", ValueColumnName = "Code", DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = new LocalizableString("Norlelia.WebApp.ClientUnitSchemaDesigner",
							"SourceCodeLog.SourceCodeLogGrid.Code.Caption")
			};
			sourceStructure.AddColumn(dataSourceStructureColumn);
			dataSourceStructureColumn = new DataSourceStructureColumn {
				Name = "Description", ValueColumnName = "Description", DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = new LocalizableString("Norlelia.WebApp.ClientUnitSchemaDesigner",
							"SourceCodeLog.SourceCodeLogGrid.Description.Caption")
			};
			sourceStructure.AddColumn(dataSourceStructureColumn);
			dataSourceStructureColumn = new DataSourceStructureColumn {
				Name = "Type", ValueColumnName = "Type", DataValueType = dataValueTypeManager.GetInstanceByName("Text"), Width = 10,
				Caption = new LocalizableString("Norlelia.WebApp.ClientUnitSchemaDesigner",
							"SourceCodeLog.SourceCodeLogGrid.Type.Caption")
			};
			sourceStructure.AddColumn(dataSourceStructureColumn);
		}

		#endregion
	}
}
