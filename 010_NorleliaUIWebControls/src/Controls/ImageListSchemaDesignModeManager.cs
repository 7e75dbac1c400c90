/*
 * Keeps an image list schema and a flat designer data source in step while a client-side designer
 * edits the schema through Ajax events. Initialize wires the layout container's client callbacks,
 * adds a root row for the schema and one row per item parented to the schema's UId. The handlers
 * registered in InitializeInternalAjaxEvents read raw extra parameters, change Schema.Items or
 * item properties, raise schema-changed notifications and answer by queuing a script call on the
 * client object named by ClientID. Removal and moves look up each item's ClientId in the data
 * source, so a row must exist for an item before the client removes or moves it.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.WebControls;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Factories;
	using Norlelia.Core.Process;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#region Class: ImageListSchemaDesignModeManager

	/// <summary>
	/// Manages build-in designer's operations with image list schema.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.ImageListSchemaDesignModeManager")]
	public class ImageListSchemaDesignModeManager : SchemaDesignModeManager<ImageListSchema, ImageListSchemaDesignerSettings>
	{
		#region Properties: Public

		public override string XTypeName {
			get {
				return "imagelistschemadesignmodemanager";
			}
		}

		public string ClientParentId { get; set; }

		#endregion

	    #region Methods: Private

	    /// <summary>
	    /// Adds one data source row per schema item, each built by CreateSchemaDataSourceRow with
	    /// the schema as parent; the root row for the schema itself is added separately by
	    /// InitializeDesignerImageSchema.
	    /// </summary>
	    private void InitializeSchemaDataSource(ImageListSchema schema) {
	        foreach (var item in schema.Items) {
	            Entity entity = CreateSchemaDataSourceRow(item, schema);
	            SchemaDataSource.Add(entity);
	        }
	    }

	    /// <summary>
	    /// Builds the client config literal for a new item, which is passed to
	    /// onControlsAddResponse. parentId falls back to empty when no schema is loaded, and
	    /// dragDropMode is always empty. clientId is read from the data source, so the item's row
	    /// must be added before this call or ItemNotFoundException is thrown.
	    /// </summary>
	    private string GetCreateControlConfig(ImageListSchemaItem item, int position, PageSchemaControlType controlType) {
			var dragDropMode = string.Empty;
			string parentId = Schema != null ? Schema.UId.ToString() : string.Empty;
			return "{parentId:'" + parentId + "',Name:'" + item.Name + "',clientId:'" + GetImageListSchemaItemClientId(item.UId) + "',id:'" + item.UId.ToString() + "',constructor:" + controlType.InstanceOf + ",index:" +
				position + ",dragDropMode:'" + dragDropMode + "',listenersConfig:\"\",caption:'" + GetCaption(item) + "'}";
		}

        /// <summary>
        /// Scans the data source rows one by one, comparing the UId column, and throws
        /// ItemNotFoundException when no row matches.
        /// </summary>
        private string GetImageListSchemaItemClientId(Guid uid) {
            foreach (Entity entity in SchemaDataSource.Rows) {
                if ((Guid) entity.GetColumnValue("UId") == uid) {
                    return entity.GetColumnValue("ClientId").ToString();
                }
            }
            throw new ItemNotFoundException();
        }

		/// <summary>
		/// Applies one property edit from the client. An itemId equal to the schema UId targets the
		/// schema itself; any other id targets the item found by UId. The value is HTML-decoded,
		/// deserialized through the property descriptor and set by reflection, and OnSchemaChanged
		/// receives the raw string. The stored value is then serialized again and sent back in
		/// onPropertyChangedResponse.
		/// </summary>
		private void OnPropertyChanged(object sender, AjaxEventArgs e) {
			var itemIdStr = e.ExtraParameters["itemId"];
			var propertyName = e.ExtraParameters["propertyName"];
			var propertyValueStr = e.ExtraParameters["propertyValue"];
			propertyValueStr = HttpUtility.HtmlDecode(propertyValueStr);
			Guid itemUId;
			// When parsing fails, itemUId stays Guid.Empty and is looked up like any other id.
			Guid.TryParse(itemIdStr, out itemUId);
			bool isSchema = itemUId.Equals(Schema.UId);
			object item = isSchema ? Schema : Schema.FindItemByUId(itemUId);
			var classDescriptor = GetClassDescriptor(item.GetType(), item as IMetaItem);
			var propertyDescriptor = classDescriptor.Properties.FindByName(propertyName);
			object propertyValue = DesignModePropertyDescriptorJsonConverter.DeserializeValue(UserConnection, propertyDescriptor, item, propertyValueStr);
			var eventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.PropertyChanged,
				ProperyName = propertyName,
				ProperyValue = propertyValueStr
			};
			eventArgs.Items.Add(item);
			if (isSchema) {
				ReflectionUtilities.SetPropertyValue(item, propertyName, propertyValue);
				OnSchemaChanged(eventArgs);
			} else {
				// The Image property of an item has three outcomes: the localized "not set"
				// caption clears the image, an uploaded file replaces it, and a request without
				// files also clears it.
				if (propertyName.Equals("Image")) {
					if (Equals(propertyValue, (new LocalizableString("Norlelia.Common",
								"LocalizableImage.Strings.NotSet")).Value)) {
						ReflectionUtilities.SetPropertyValue(item, propertyName, null);
					} else if (Page.Request.Files.Count > 0) {
						HttpPostedFile file = GetPostedFile();
						if (file != null) {
							// The posted file's bytes are read in full into a memory stream before
							// NorleliaImage.FromStream builds the image from them.
							var image = NorleliaImage.FromStream(new MemoryStream(StreamUtilities.ReadAllBytes(file.InputStream)));
							propertyValue = new LocalizableImage(image);
							ReflectionUtilities.SetPropertyValue(item, propertyName, propertyValue);
							// After the image is stored on the item, the value sent back to the
							// client is not the image itself but a ControlImage reference built
							// from the schema UId and the item UId.
							propertyValue = new ControlImage {
								Source = ControlImageSource.ImageListSchema,
								SchemaUId = Schema.UId,
								ItemUId = new Guid(itemIdStr)
							};
							((ControlImage) propertyValue).ResetCache();
							Schema.InitializeLocalizableValues();
						}
					} else {
						ReflectionUtilities.SetPropertyValue(item, propertyName, null);
					}
				} else {
					ReflectionUtilities.SetPropertyValue(item, propertyName, propertyValue);
				}
				OnSchemaChanged(eventArgs);
			}
			// Text values are HTML-encoded before serialization, the reverse of the HtmlDecode
			// applied to the incoming value.
			if (propertyValue is string || propertyValue is LocalizableString) {
				propertyValue = HttpUtility.HtmlEncode(propertyValue.ToString());
			}
				// Serialization uses ControlImageProvider for ControlImage values and the
				// descriptor's values provider for other non-null values when one is set. All
				// remaining cases, including null, go through the generic JSON converter.
				if (propertyValue is ControlImage) {
					var provider = new ControlImageProvider();
					string editValue;
					provider.SerializeValue(UserConnection, item, propertyDescriptor.PropertyInfo.PropertyType,
						propertyValue, out propertyValue, out editValue);
				} else if (propertyDescriptor.ValuesProvider != null && propertyValue != null) {
					string editValue;
					propertyDescriptor.ValuesProvider.SerializeValue(UserConnection, item, propertyDescriptor.PropertyInfo.PropertyType,
						propertyValue, out propertyValue, out editValue);
				} else {
					propertyValue = DesignModePropertyDescriptorJsonConverter.SerializeValue(
						propertyDescriptor.PropertyType, propertyDescriptor.ExtendedPropertyType, propertyValue);
				}
				// For the schema, its own UId string is sent back; item ids are echoed back
				// JavaScript-encoded.
				ScriptManager.AddScript("{0}.onPropertyChangedResponse('{1}', '{2}', '{3}');", ClientID,
					isSchema ? Schema.UId.ToString() : HttpUtility.JavaScriptStringEncode(itemIdStr),
					HttpUtility.JavaScriptStringEncode(propertyName), propertyValue);
			
		}

		/// <summary>
		/// Removes an item only when parentItemId is the schema UId and the item exists. Both
		/// client ids are read from the data source before the row is removed, because the item's
		/// row is gone afterwards.
		/// </summary>
		private void OnControlRemove(object sender, AjaxEventArgs e) {
			var itemIdStr = e.ExtraParameters["itemId"];
			var parentItemIdStr = e.ExtraParameters["parentItemId"];
			if (Schema.UId != new Guid(parentItemIdStr)) {
				throw new ItemNotFoundException("ImageListSchema");
			}
			ImageListSchemaItem item = Schema.FindItemByUId(new Guid(itemIdStr));
			if (item == null) {
				throw new ItemNotFoundException("ImageListSchemaItem");
			}
			var itemClientId = SchemaDataSource.Rows.Find("UId", item.UId).GetColumnValue("ClientId").ToString();
			var parentItemClientId = SchemaDataSource.Rows.Find("UId", Schema.UId).GetColumnValue("ClientId").ToString();
			// Both the schema and the data source are updated, so later lookups and moves see the
			// same set of items.
			Schema.Items.Remove(item);
			SchemaDataSource.Remove(item.UId);
			var eventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsRemove
			};
			eventArgs.Items.Add(item);
			OnSchemaChanged(eventArgs);
			
				ScriptManager.AddScript("{0}.onControlRemoveResponse('{1}', '{2}');", ClientID,
					itemClientId, parentItemClientId);
			
		}

		/// <summary>
		/// Ignores positions outside 0 to Items.Count-1, moves of the schema itself and moves to
		/// any other parent. The target is the item that currently sits at the position. Example:
		/// with 3 items, position 3 is ignored and position 1 targets Items[1].
		/// </summary>
		private void OnControlMove(object sender, AjaxEventArgs e) {
			var parentIdStr = e.ExtraParameters["parentId"];
			var itemIdStr = e.ExtraParameters["itemId"];
			var position = int.Parse(e.ExtraParameters["position"]);
			if (position < 0 || position >= Schema.Items.Count) {
				return;
			}
			if (Schema.UId.ToString() == itemIdStr || Schema.UId.ToString() != parentIdStr) {
				return;
			}
			Guid targetItemUId = Schema.Items[position].UId;
			MoveImageListSchemaItem(new Guid(parentIdStr), new Guid(itemIdStr), targetItemUId, position);
		}

		/// <summary>
		/// Resolves the selected id to the schema or an item and builds its class descriptor. The
		/// usage type is Availiable when the parameter equals "availiable" in any case, and
		/// Selected otherwise. It then notifies listeners, queues onSelectionChangedResponse and
		/// loads property values.
		/// </summary>
		private void OnSelectionChanged(object sender, AjaxEventArgs e) {
			var selectedItemIdStr = e.ExtraParameters["selectedItemId"];
			var designModeUsageType = e.ExtraParameters["usageType"];
			var usageType = designModeUsageType.ToLower() == "availiable"? DesignModeUsageType.Availiable :
				DesignModeUsageType.Selected;
			Type classType;
			Guid uId;
			object item;
			if (selectedItemIdStr.Equals(Schema.UId.ToString())) {
				classType = Schema.GetType();
				uId = Schema.UId;
				item = Schema;
			} else {
				item = Schema.FindItemByUId(new Guid(selectedItemIdStr));
				if (item != null) {
					classType = item.GetType();
					uId = ((ImageListSchemaItem) item).UId;
				} else {
					throw new ItemNotFoundException(selectedItemIdStr);
				}
			}
			var classDescriptor = GetClassDescriptor(classType, usageType, item as IMetaItem);
			var requireTypeDescriptor = bool.Parse(e.ExtraParameters["requireTypeDescriptor"]);
			// When the client does not ask for the descriptor, a serialized null is sent in its
			// place and is inserted unquoted into the script.
			var typeDescriptor = requireTypeDescriptor
				? GetSerializedDescriptor(classDescriptor)
				: Json.Serialize(null);
			OnSelectionChanged(new SelectionChangedEventArgs {
				SelectedItem = item
			});
			ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', '{3}', {4});", ClientID, uId,
				selectedItemIdStr, classDescriptor.ClassType.Name, typeDescriptor);
			LoadPropertyValues(item, classDescriptor);
		}


		private string GetSerializedDescriptor(DesignModeClassDescriptor descriptor) {
			return Json.Serialize(
				descriptor, new DesignModeClassDescriptorJsonConverter(UserConnection));
		}

		/// <summary>
		/// Adds the root row for the schema, with no parent, a fixed ClientId and CanMove false;
		/// item rows point to it through ParentId.
		/// </summary>
		private void InitializeDesignerImageSchema() {
			Entity entity = SchemaDataSource.CreateRow(true);
			entity.SetColumnValue("UId", Schema.UId);
			entity.SetColumnValue("Name", Schema.Name);
			entity.SetColumnValue("Caption", GetCaption(Schema));
			entity.SetColumnValue("ParentId", null);
			entity.SetColumnValue("ClientId", "IlsdImageListSchema");
			entity.SetColumnValue("TypeName", "ImageListSchema");
			entity.SetColumnValue("CanMove", false);
			SchemaDataSource.Add(entity);
		}

		/// <summary>
		/// Routes the layout's select, move and remove client events to this manager's client
		/// object and puts the container in design mode.
		/// </summary>
		private void InitializeContainer(ControlLayout container) {
			container.AjaxEvents.BeforeControlSelect.OnClientEvent =
				ClientID + ".onItemSelect(controlLayoutId, controlId)";
			container.AjaxEvents.BeforeControlMove.OnClientEvent =
				ClientID + ".onBeforeControlMove(controlLayoutId,controlId,position)";
			container.AjaxEvents.BeforeRemove.OnClientEvent = ClientID + ".onBeforeControlRemove(el,component)";
			container.IsDesignMode = true;
			container.AllowCallbackScriptMonitoring = false;
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// The client script is registered only on full page loads; Ajax requests skip it.
		/// </summary>
		protected override void OnPreRender(EventArgs e)
		{
			base.OnPreRender(e);
			if (Ext.IsAjaxRequest) {
				return;
			}
			ScriptManager.RegisterClientScriptIncludeInternal(typeof(ImageListSchemaDesignModeManager), "rm=Norlelia.UI.WebControls&r=schemadesignmodemanager.js");
		}

		/// <summary>
		/// Each handler reads its values from e.ExtraParameters by name, so the names added here
		/// must match the names used in those handlers.
		/// </summary>
		protected override void InitializeInternalAjaxEvents() {
			base.InitializeInternalAjaxEvents();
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

		protected override bool ApplySettings(ref SettingEventArgs args) {
			bool isChanged = base.ApplySettings(ref args);
			return isChanged;
		}

		/// <summary>
		/// Makes ParentId the hierarchy column, so item rows nest under the schema row. It is added
		/// as a hidden Guid column.
		/// </summary>
		protected override void InitializeSchemaDataSourceHierarchicalColumn() {
			var structure = SchemaDataSource.DefStructure;
			structure.HierarchicalColumnName = "ParentId";
			var dataValueTypeManager =
				(DataValueTypeManager) UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			DataSourceStructureColumn column = new DataSourceStructureColumn {
				Name = "ParentId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Guid"),
				Caption = "Родитель",
				IsVisible = false
			};
			structure.AddColumn(column);
		}

		/// <summary>
		/// Adds a hidden Text column, ClientId. Item rows fill it with the item name and the root
		/// row with a fixed id, and the handlers read it by UId when they build responses.
		/// </summary>
		protected override void InitializeSchemaDataSourceColumns() {
			base.InitializeSchemaDataSourceColumns();
			var structure = SchemaDataSource.DefStructure;
			var dataValueTypeManager =
				(DataValueTypeManager) UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			DataSourceStructureColumn column = new DataSourceStructureColumn {
				Name = "ClientId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "ClientId",
				IsVisible = false
			};
			structure.AddColumn(column);
		}

		/// <summary>
		/// In Name mode returns the name; otherwise returns the caption, falling back to the name
		/// when the caption is empty. Example: name "Icon1" with an empty caption gives "Icon1".
		/// </summary>
		protected virtual string GetCaption(ImageListSchemaItem item) {
			if (Settings.StructureCaptionMode == CaptionMode.Name) {
				return item.Name;
			}
			return string.IsNullOrEmpty(item.Caption.Value) ? item.Name : item.Caption.Value;
		}

		protected virtual string GetCaption(ImageListSchema schema) {
			if (Settings.StructureCaptionMode == CaptionMode.Name) {
				return schema.Name;
			}
			return string.IsNullOrEmpty(schema.Caption.Value) ? schema.Name : schema.Caption.Value;
		}

		#endregion

		#region Methods: Public

        /// <summary>
        /// Rebuilds the data source from scratch in this order: it clears the rows, adds the root
        /// row, then adds one row per item, so the schema row exists before the item rows that
        /// reference it.
        /// </summary>
        public void InitializeSchemaDataSource() {
			SchemaDataSource.Clear();
			InitializeDesignerImageSchema();
            InitializeSchemaDataSource(Schema);
        }

		/// <summary>
		/// Base initialization runs first, then the container is wired and the rows are added
		/// without clearing the data source. The property data source's client hook is set only on
		/// full page loads.
		/// </summary>
		public void Initialize(ImageListSchema imgListSchema, ControlLayout container) {
			base.Initialize();
			InitializeContainer(container);
			InitializeDesignerImageSchema();
	        InitializeSchemaDataSource(Schema);
			if (Ext.IsAjaxRequest) {
				return;
			}
			PropertyDataSource.AjaxEvents.DataChanged.OnClientEvent =
				ClientID + ".onPropertyDataSourceDataChanged(row, columnName);";
		}


		public void InitializeSchemaDataSourceDefStructure(ImageListSchema source) {
			InitializeSchemaDataSourceDefStructure();
		}

		/// <summary>
		/// Inserts a new empty item with a fresh UId at the given position in Schema.Items, adds
		/// its row, reloads the rows and sends position*2 as the client index. Example: position 2
		/// gives index 4.
		/// </summary>
		public void AddImageListItem(int position, PageSchemaControlType controlType) {
			var item = new ImageListSchemaItem {
				UId = Guid.NewGuid()
			};
			Schema.Items.Insert(position, item);
			Entity entity = CreateSchemaDataSourceRow(item, Schema);
			SchemaDataSource.Insert(entity, null, ItemMovePosition.Below);
			SchemaDataSource.LoadRows();
			string newItem = GetCreateControlConfig(item, position*2, controlType);
			ScriptManager.AddScript(ClientID + ".onControlsAddResponse(" + newItem + ");");
		}

		/// <summary>
		/// Clamps the position to the last index and raises ItemsMove before the list changes. It
		/// picks Above when the item moves toward the start and Below otherwise. Example: an item
		/// at 3 moved to 1 gives Above, and an item at 1 moved to 3 gives Below. A target equal to
		/// the schema UId appends the item at the end. The moved item is then selected and the
		/// response is sent.
		/// </summary>
		public void MoveImageListSchemaItem(Guid parentUId, Guid itemUId, Guid targetItemUId, int position) {
			if (position >= Schema.Items.Count) {
				position = Schema.Items.Count - 1;
			}
			ImageListSchemaItem moveItem = Schema.FindItemByUId(itemUId);
			int currentPosition = Schema.Items.IndexOf(moveItem);
			var eventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsMove
			};
			eventArgs.Items.Add(moveItem);
			OnSchemaChanged(eventArgs);
			ItemMovePosition movePosition = currentPosition > position
				? ItemMovePosition.Above
				: ItemMovePosition.Below;
			// The item is removed before it is inserted again, so the position indexes the
			// shortened list, and Append uses Count taken after the removal.
			Schema.Items.Remove(moveItem);
			if (targetItemUId == Schema.UId) {
				movePosition = ItemMovePosition.Append;
				position = Schema.Items.Count;
			}
			Schema.Items.Insert(position, moveItem);
			Entity entity = SchemaDataSource.Rows.Find("UId", moveItem.UId);
			var clientId = entity.GetColumnValue("ClientId").ToString();
			SelectItem(string.Empty, clientId);
			
				ScriptManager.AddScript("{0}.onControlMoveResponse('{1}', '{2}', {3}, '{4}', '{5}');",
					ClientID, parentUId, itemUId, position, targetItemUId, movePosition);
			
		}

		/// <summary>
		/// Builds a row for an item without adding it to the data source. ClientId is set to the
		/// item name, and CanMove depends on the foreign package edit mode of the designer's Items
		/// property.
		/// </summary>
		public Entity CreateSchemaDataSourceRow(ImageListSchemaItem item, ImageListSchema parent) {
			Entity entity = SchemaDataSource.CreateRow(true);
			entity.SetColumnValue("UId", item.UId);
			entity.SetColumnValue("Name", item.Name);
			entity.SetColumnValue("Caption", GetCaption(item));
			entity.SetColumnValue("ParentId", parent.UId);
			entity.SetColumnValue("ClientId", item.Name);
			entity.SetColumnValue("TypeName", "ImageListSchemaItem");
			ForeignPackageEditMode foreignPackageEditMode =
				DesignItemDescriptor.Properties.GetByName("Items").ForeignPackageEditMode;
			entity.SetColumnValue("CanMove", GetCanMoveItem(foreignPackageEditMode));

			return entity;
		}

		#endregion
	}

	#endregion
}
