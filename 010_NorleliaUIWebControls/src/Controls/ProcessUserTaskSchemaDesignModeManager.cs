/*
 * Keeps a designer's server-side view of a ProcessUserTaskSchema in step with the client.
 * SchemaDataSource holds a tree whose root row is the schema, with group rows for Parameters,
 * Methods, LocalizableStrings and Usings and one row per item, linked through the ParentUId
 * column. InitializeInternalAjaxEvents binds client Ajax events to the handlers for adding,
 * removing, moving and selecting items and for property edits. Each handler finds the item in
 * Schema, changes the matching schema collection or property, mirrors the change in
 * SchemaDataSource, raises OnSchemaChanged and answers through scripts added to ScriptManager. The
 * selection and move handlers also raise OnSelectedItem with flags saying whether the item can be
 * added, deleted or moved.
 */
namespace Norlelia.UI.WebControls.Controls {
	using System;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Web;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.Process;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;
	using Ext = Norlelia.UI.WebControls.Ext;
	using Newtonsoft.Json.Linq;
	using Norlelia.Common.Json;

	/// <summary>
	/// Менеджер режима дизайна схемы UserTask.
	/// </summary>
	[InstanceOf(ClassName = "Norlelia.ProcessUserTaskSchemaDesignModeManager")]
	public class ProcessUserTaskSchemaDesignModeManager : SchemaDesignModeManager<ProcessUserTaskSchema,
		ProcessUserTaskSchemaDesignerSettings> {

		#region Constants

		/// <summary>
		/// Group names are used three ways: as the Name and TypeName of the group rows built by
		/// GetNodeRow, as the schema property that GetNodeRow looks up by reflection, and as the
		/// typeName values that OnItemsAdd compares against to pick which collection gets a new
		/// item.
		/// </summary>
		private string ParametersGroup {
			get {
				return "Parameters";
			}
		}
		private string MethodsGroup {
			get {
				return "Methods";
			}
		}
		private string LocalizableStringsGroup {
			get {
				return "LocalizableStrings";
			}
		}
		private string UsingsGroup {
			get {
				return "Usings";
			}
		}

		/// <summary>
		/// Fixed UId that AddSchemaMethodsGroup stamps on the Methods group row in place of the one
		/// GetNodeRow derives, so method rows can be parented to a known id both when the tree is
		/// built and when HidePartialMethods re-adds them.
		/// </summary>
		private static readonly Guid _methodsGroupUId = new Guid("{CEEF0F6B-9E41-40E6-AACC-C896F22F979A}");
		#endregion

		#region Properties

		public static Guid MethodsGroupUId {
			get {
				return _methodsGroupUId;
			}
		}

		/// <inheritdoc />
		public override string XTypeName {
			get { return "processusertaskschemadesignmodemanager"; }
		}

		/// <summary>
		/// Событие выбора элемента в дизайнере.
		/// </summary>
		public event SelectEventHandler OnSelectedItem;

		#endregion

		#region Delegates: Public

		/// <summary>
		/// Обработчик события выбора элемента дизайнера.
		/// </summary>
		public delegate void SelectEventHandler(object sender, ProcessUserTaskSchemaItemEventArgs e);

		#endregion

		/// <summary>
		/// Rebuilds the tree from nothing: the data source is cleared, the root schema row is
		/// added, and then the group rows and item rows that point to it through ParentUId are
		/// added.
		/// </summary>
		public void InitializeSchemaDataSource() {
			SchemaDataSource.Clear();
			InitializeDesignerProcessUserTaskSchema();
			InitializeSchemaDataSource(Schema);
		}

		public void InitializeSchemaDataSourceDefStructure(ProcessUserTaskSchema source) {
			InitializeSchemaDataSourceDefStructure();
		}

		/// <summary>
		/// Builds a row but does not add it; AddSchemaDataSourceRow does that. The caption comes
		/// from GetCaption(MetaItem), which follows StructureCaptionMode. TypeName holds the
		/// runtime class name, such as SchemaMethodArgument, which is the same string OnItemsAdd
		/// compares the posted typeName with.
		/// </summary>
		public Entity CreateSchemaDataSourceRow(MetaItem item, Guid parentUId) {
			var row = SchemaDataSource.CreateRow(true);
			row.SetColumnValue("UId", item.UId);
			row.SetColumnValue("Name", item.Name);
			row.SetColumnValue("Caption", GetCaption(item));
			row.SetColumnValue("ParentUId", parentUId);
			row.SetColumnValue("TypeName", item.GetType().Name);
			return row;
		}

		#region Methods: Private

		/// <summary>
		/// Each Add helper follows the same steps. It parses the parent id (new Guid throws
		/// FormatException on a string that is not a GUID), creates the item with a fresh UId and
		/// appends it to its schema collection. It then adds the item's row under that parent and
		/// reloads the data source.
		/// </summary>
		private MetaItem AddMethod(string parentId) {
			var parentUId = new Guid(parentId);
			var schemaMethod = new SchemaMethod();
			schemaMethod.UId = Guid.NewGuid();
			Schema.Methods.Add(schemaMethod);
			AddSchemaDataSourceRow(schemaMethod, parentUId, true);
			return schemaMethod;
		}

		private MetaItem AddMethodArgument(string parentId) {
			var parentUId = new Guid(parentId);
			// parentId must be the UId of a SchemaMethod held by the schema; the cast throws
			// InvalidCastException for any other item type.
			var schemaMethod = (SchemaMethod)Schema.FindItemByUId(parentUId);
			var schemaMethodArgument = new SchemaMethodArgument {
				UId = Guid.NewGuid()
			};
			schemaMethod.Arguments.Add(schemaMethodArgument);
			// The row is parented to the method, so the argument appears as a child of its method
			// in the tree.
			AddSchemaDataSourceRow(schemaMethodArgument, parentUId, true);
			return schemaMethodArgument;
		}

		private MetaItem AddParameter(string parentId) {
			var parentUId = new Guid(parentId);
			// New parameters start with the Text data value type taken from DataValueTypeManager.
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var parameter = new ProcessSchemaParameter(dataValueTypeManager.GetInstanceByName("Text")) {
				UId = Guid.NewGuid()
			};
			Schema.Parameters.Add(parameter);
			AddSchemaDataSourceRow(parameter, parentUId, true);
			return parameter;
		}

		private MetaItem AddSchemaLocalizableString(string parentId) {
			var parentUId = new Guid(parentId);
			var schemaLocalizableString = new SchemaLocalizableString {
				UId = Guid.NewGuid()
			};
			Schema.LocalizableStrings.Add(schemaLocalizableString);
			AddSchemaDataSourceRow(schemaLocalizableString, parentUId, true);
			return schemaLocalizableString;
		}

		private MetaItem AddSchemaUsing(string parentId) {
			var parentUId = new Guid(parentId);
			var schemaUsing = new SchemaUsing {
				UId = Guid.NewGuid()
			};
			Schema.Usings.Add(schemaUsing);
			// A new using starts with an empty Name, and GetCaption always captions usings by
			// Name.
			schemaUsing.Name = string.Empty;
			AddSchemaDataSourceRow(schemaUsing, parentUId, true);
			return schemaUsing;
		}

		/// <summary>
		/// When loadRows is true, the whole data source is reloaded after the add. The Add helpers
		/// pass true for single edits. The bulk builders, InitializeSchemaDataSource and
		/// HidePartialMethods, pass false and do not reload per row.
		/// </summary>
		private void AddSchemaDataSourceRow(MetaItem schemaUsing, Guid parentUId, bool loadRows) {
			Entity entity = CreateSchemaDataSourceRow(schemaUsing, parentUId);
			SchemaDataSource.Add(entity);
			if (loadRows) {
				SchemaDataSource.LoadRows(null);
			}
		}

		/// <summary>
		/// Reads two ids. The first is parentId, the node the add was requested on. The second is
		/// parentId inside the posted data JSON, which several branches use as the row parent and
		/// which the final SelectItem uses. typeName from the same JSON decides the item kind when
		/// parentId names no schema item.
		/// </summary>
		private void OnItemsAdd(object sender, AjaxEventArgs e) {
			string parentId = e.ExtraParameters["parentId"];
			var data = (JObject)Json.Deserialize(e.ExtraParameters["data"]);
			// Surrounding double quotes are trimmed from both JSON values before they are used.
			string typeName = data.Property("typeName").Value.ToString().Trim(new char[] { '\"' });
			string parentUId = data.Property("parentId").Value.ToString().Trim(new char[] { '\"' });
			MetaItem addedItem = null;
			// Adding directly under the root schema row does nothing.
			if (parentId.Equals(Schema.UId.ToString())) {
				return;
			}
			object parentItem = Schema.FindItemByUId(new Guid(parentId));
			// When parentId names no schema item, typeName picks the collection. For example,
			// typeName "Methods" leads to AddMethod(parentId), so the new method row is placed
			// under parentId. Any typeName not listed adds nothing.
			if (parentItem == null) {
				if (typeName == ParametersGroup) {
					addedItem = AddParameter(parentId);
				} else if (typeName == MethodsGroup) {
					addedItem = AddMethod(parentId);
				} else if (typeName == "SchemaMethodArgument") {
					addedItem = AddMethodArgument(parentUId);
				} else if (typeName == LocalizableStringsGroup) {
					addedItem = AddSchemaLocalizableString(parentId);
				} else if (typeName == UsingsGroup) {
					addedItem = AddSchemaUsing(parentId);
				} else {
					return;
				}
			} else if (parentItem is ProcessSchemaParameter) {
				// When parentId is an existing item, a sibling of the same kind is added under the
				// posted data parentId. For a method or argument parent, a new argument is added
				// under parentId instead.
				addedItem = AddParameter(parentUId);
			} else if (parentItem is SchemaLocalizableString) {
				addedItem = AddSchemaLocalizableString(parentUId);
			} else if (parentItem is SchemaUsing) {
				addedItem = AddSchemaUsing(parentUId);
			} else if (parentItem is SchemaMethod || parentItem is SchemaMethodArgument) {
				addedItem = AddMethodArgument(parentId);
			}
			// A parent of any other type leaves addedItem null, so no event is raised and the
			// selection does not change.
			if (addedItem == null) {
				return;
			}
			var schemaChangedEventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsAdd
			};
			schemaChangedEventArgs.Items.Add(addedItem);
			OnSchemaChanged(schemaChangedEventArgs);
			// Selects the new item, passing the posted data parentId as its parent.
			SelectItem(parentUId, addedItem.UId.ToString());
		}

		/// <summary>
		/// Applies one property edit from the client. The item is the schema itself, a schema item,
		/// or, when neither matches, a method argument found through its method. The posted string
		/// is checked against the parameter rules and deserialized through the property's
		/// descriptor. It is then written by reflection, with special handling for image and
		/// IsPartial properties. Finally it is serialized back and echoed in
		/// onPropertyChangedResponse, followed by any extraScript.
		/// </summary>
		private void OnPropertyChanged(object sender, AjaxEventArgs e) {
			string extraScript = string.Empty;
			string itemId = e.ExtraParameters["itemId"];
			string propertyName = e.ExtraParameters["propertyName"];
			string propertyValue = e.ExtraParameters["propertyValue"];
			bool isSchemaItem = itemId.Equals(Schema.UId.ToString());
			object item = isSchemaItem ? Schema : Schema.FindItemByUId(new Guid(itemId));
			if (item == null) {
				SchemaMethod schemaMethod = Schema.FindMethodByArgumentUId(new Guid(itemId));
				item = schemaMethod.FindItemByUId(new Guid(itemId));
			}
			var processSchemaParameter = item as ProcessSchemaParameter;
			if (processSchemaParameter != null) {
				// Setting Direction to In clears IsResult and queues a script telling the client
				// that IsResult is now false. extraScript is appended to the format string of the
				// final AddScript call, so its {0} and {1} take ClientID and the item id from that
				// call's arguments.
				if (propertyName == "Direction") {
					if (propertyValue == "In") {
						processSchemaParameter.IsResult = false;
						extraScript = "{0}.onPropertyChangedResponse('{1}', 'IsResult', 'false');";
					}
				} else if (propertyName == "IsResult") {
					// Only one parameter may be the result. For example, parameter A already has
					// IsResult and the user sets it on B. The loop finds A (matched by Name, not
					// by reference), turns the value into "false" and queues the
					// DublicateResultParam message, so B stays a non-result parameter.
					if (propertyValue == "true") {
						foreach (ProcessSchemaParameter parameter in Schema.Parameters) {
							if (!(parameter.Name == processSchemaParameter.Name) && parameter.IsResult) {
								propertyValue = "false";
								extraScript = "{0}.onPropertyChangedMessage('DublicateResultParam');";
								break;
							}
						}
					}
				} else if (propertyName == "IsPerformer") {
					// The same one-per-schema rule applies to IsPerformer and is reported with
					// DublicatePerformerParam.
					if (propertyValue == "true") {
						foreach (ProcessSchemaParameter parameter in Schema.Parameters) {
							if (!(parameter.Name == processSchemaParameter.Name) && parameter.IsPerformer) {
								propertyValue = "false";
								extraScript = "{0}.onPropertyChangedMessage('DublicatePerformerParam');";
								break;
							}
						}
					}
				}
			}
			// The descriptor is looked up by property name on the class descriptor of the item's
			// runtime type, and DeserializeValue turns the posted string into a typed value for
			// that property.
			DesignModePropertyDescriptor designModePropertyDescriptor = GetClassDescriptor(item.GetType(), item as IMetaItem).Properties.FindByName(propertyName);
			object value = DesignModePropertyDescriptorJsonConverter.DeserializeValue(UserConnection, designModePropertyDescriptor, item, propertyValue);
			var schemaChangedEventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.PropertyChanged,
				ProperyName = propertyName,
				ProperyValue = propertyValue
			};
			schemaChangedEventArgs.Items.Add(item);
			// Localized "not set" text; when the deserialized value equals it, an image property
			// is cleared.
			string notSetValue = new LocalizableString("Norlelia.Common", "LocalizableImage.Strings.NotSet").Value;
			// For SVG properties, the not-set value clears the property. An uploaded file with
			// content type image/svg+xml is read as UTF-8 text and stored as a LocalizableString.
			// An uploaded file of another content type leaves the property as it was, and no
			// upload clears it. The response still serializes the deserialized value.
			if (propertyName == "SmallSvgImage" || propertyName == "LargeSvgImage" || propertyName == "TitleSvgImage" || propertyName == "DcmSmallSvgImage") {
				if (value.Equals(notSetValue)) {
					ReflectionUtilities.SetPropertyValue(item, propertyName, null);
				} else if (Page.Request.Files.Count > 0) {
					HttpPostedFile postedFile = GetPostedFile();
					if (postedFile != null && postedFile.ContentType == "image/svg+xml") {
						string imageValue = System.Text.Encoding.UTF8.GetString(StreamUtilities.ReadAllBytes(postedFile.InputStream));
						ReflectionUtilities.SetPropertyValue(item, propertyName, new LocalizableString(imageValue));
					}
				} else {
					ReflectionUtilities.SetPropertyValue(item, propertyName, null);
				}
			} else if (propertyName == "SmallImage" || propertyName == "LargeImage" || propertyName == "MainLargeImage") {
				// For raster properties, any uploaded file is loaded into a NorleliaImage and
				// wrapped in a LocalizableImage. That image also replaces value, so the response
				// carries it. No upload, or the not-set value, clears the property.
				if (value.Equals(notSetValue)) {
					ReflectionUtilities.SetPropertyValue(item, propertyName, null);
				} else if (Page.Request.Files.Count > 0) {
					HttpPostedFile postedFile = GetPostedFile();
					if (postedFile != null) {
						NorleliaImage norleliaImage = NorleliaImage.FromStream(postedFile.InputStream);
						value = new LocalizableImage(norleliaImage);
						ReflectionUtilities.SetPropertyValue(item, propertyName, value);
					}
				} else {
					ReflectionUtilities.SetPropertyValue(item, propertyName, null);
				}
			} else if (propertyName == "IsPartial") {
				// IsPartial is not written by reflection here; OnPartialPropertyChanged sets
				// Schema.IsPartial itself after updating the method rows.
				OnPartialPropertyChanged(value);
			} else {
				// A non-null value whose type is neither the property type nor derived from it
				// ends the handler with no change, no event and no response. Null values pass this
				// check and are written.
				Type type = value == null ? null : value.GetType();
				if (type != null && type != designModePropertyDescriptor.PropertyInfo.PropertyType && !type.IsSubclassOf(designModePropertyDescriptor.PropertyInfo.PropertyType)) {
					return;
				}
				ReflectionUtilities.SetPropertyValue(item, propertyName, value);
			}
			// Marks a parameter whose source value is set as edited in this schema;
			// UpdateExtraParameters makes SourceValue read-only when this mark names another
			// schema.
			if (propertyName == "SourceValue") {
				var sourceValueParameter = item as ProcessSchemaParameter;
				if (sourceValueParameter != null && sourceValueParameter.SourceValue.Source != ProcessSchemaParameterValueSource.None) {
					sourceValueParameter.SourceValue.ModifiedInSchemaUId = Schema.UId;
				}
			}
			// Subscribers see the change after the property is written and before the value is
			// serialized for the client.
			OnSchemaChanged(schemaChangedEventArgs);
			string valueExpr;
			// The value echoed to the client goes through ControlImageProvider for images.
			// Otherwise it goes through the descriptor's values provider when there is one and the
			// value is not null, or through the JSON converter.
			if (value is ControlImage) {
				var controlImageProvider = new ControlImageProvider();
				controlImageProvider.SerializeValue(UserConnection, item, designModePropertyDescriptor.PropertyInfo.PropertyType, value, out value, out valueExpr);
			} else if (designModePropertyDescriptor.ValuesProvider != null && value != null) {
				designModePropertyDescriptor.ValuesProvider.SerializeValue(UserConnection, item, designModePropertyDescriptor.PropertyInfo.PropertyType, value, out value, out valueExpr);
			} else {
				value = DesignModePropertyDescriptorJsonConverter.SerializeValue(designModePropertyDescriptor.PropertyType, designModePropertyDescriptor.ExtendedPropertyType, value);
			}
			// Non-string results are JSON-serialized and then JavaScript-string-encoded, because
			// the value sits inside single quotes in the script; null becomes an empty string.
			if (!(value is string)) {
				value = Json.Serialize(value);
			}
			value = HttpUtility.JavaScriptStringEncode(value == null ? string.Empty : value.ToString());
			ScriptManager.AddScript("{0}.onPropertyChangedResponse('{1}', '{2}', '{3}');" + extraScript, new object[] {
				ClientID,
				HttpUtility.JavaScriptStringEncode(isSchemaItem ? Schema.UId.ToString() : itemId),
				HttpUtility.JavaScriptStringEncode(propertyName),
				value
			});
		}

		/// <summary>
		/// Свойство Partial изменилось.
		/// </summary>
		/// <param name="value">Новое значение свойства Partial.</param>
		private void OnPartialPropertyChanged(object value) {
			// value must be a boxed bool, or the cast throws. The rows are changed before
			// Schema.IsPartial is set. The data source is reloaded once at the end, because the
			// helpers add and remove rows without reloading.
			bool isPartial = (bool)value;
			if (isPartial) {
				ShowPartialMethods();
			} else {
				HidePartialMethods();
			}
			Schema.IsPartial = isPartial;
			SchemaDataSource.LoadRows(null);
		}

		/// <summary>
		/// Скрывает методы родительской схемы в дизайнере в случае, если схема является патрициалом.
		/// </summary>
		private void ShowPartialMethods() {
			// Removes from the tree, but not from Schema.Methods, each method whose name is not in
			// DesignSchemaMethods, together with its argument rows. Methods listed there stay
			// visible. This is the same filter InitializeSchemaDataSource applies to a partial
			// schema.
			foreach (SchemaMethod method in Schema.Methods) {
				if (!ProcessUserTaskSchema.DesignSchemaMethods.Contains(method.Name)) {
					SchemaDataSource.Remove(method.UId);
					if (method.Arguments.Count != 0) {
						foreach (SchemaMethodArgument argument in method.Arguments) {
							SchemaDataSource.Remove(argument.UId);
						}
					}
				}
			}
		}

		/// <summary>
		/// Отображает методы родительской схемы в дизайнере в случае, если схема не является патрициалом.
		/// </summary>
		private void HidePartialMethods() {
			// Re-adds a row for each method not in DesignSchemaMethods under the Methods group,
			// with its arguments as child rows. Design methods are left alone because their rows
			// are shown in both modes.
			foreach (SchemaMethod method in Schema.Methods) {
				if (!ProcessUserTaskSchema.DesignSchemaMethods.Contains(method.Name)) {
					AddSchemaDataSourceRow(method, MethodsGroupUId, false);
					if (method.Arguments.Count != 0) {
						foreach (SchemaMethodArgument argument in method.Arguments) {
							AddSchemaDataSourceRow(argument, method.UId, false);
						}
					}
				}
			}
		}

		/// <summary>
		/// A request to remove the root schema row is ignored; the id comparison ignores letter
		/// case.
		/// </summary>
		private void OnControlRemove(object sender, AjaxEventArgs e) {
			string itemId = e.ExtraParameters["itemId"];
			if (string.Equals(itemId, Schema.UId.ToString(), StringComparison.InvariantCultureIgnoreCase)) {
				return;
			}
			var schemaChangedEventArgs = new SchemaChangedEventArgs();
			object item = Schema.FindItemByUId(new Guid(itemId));
			SchemaMethod schemaMethod = null;
			// An id not found among schema items is looked up as a method argument; when the
			// method holds no such item, nothing is removed.
			if (item == null) {
				schemaMethod = Schema.FindMethodByArgumentUId(new Guid(itemId));
				item = schemaMethod.FindItemByUId(new Guid(itemId));
				if (item == null) {
					return;
				}
			}
			// The item is taken out of its own schema collection. Arguments are removed from the
			// method found above, which is set only on that lookup path.
			if (item is SchemaMethod) {
				Schema.Methods.Remove((SchemaMethod)item);
			} else if (item is ProcessSchemaParameter) {
				Schema.Parameters.Remove((ProcessSchemaParameter)item);
			} else if (item is SchemaMethodArgument) {
				schemaMethod.Arguments.Remove((SchemaMethodArgument)item);
			} else if (item is SchemaLocalizableString) {
				Schema.LocalizableStrings.Remove((SchemaLocalizableString)item);
			} else if (item is SchemaUsing) {
				Schema.Usings.Remove((SchemaUsing)item);
			}
			// The row is removed by the posted id, so the data source changes whatever the item
			// type.
			SchemaDataSource.Remove(new Guid(itemId));
			schemaChangedEventArgs.Cause = SchemaChangeCause.ItemsRemove;
			// The removed item is reported in the change event.
			schemaChangedEventArgs.Items.Add(item);
			if (schemaChangedEventArgs.Items.Count > 0) {
				OnSchemaChanged(schemaChangedEventArgs);
			}
		}

		/// <summary>
		/// Reorders an item within its own collection and mirrors the move with
		/// SchemaDataSource.Move. parentId names the drop target (empty means none), and position
		/// must be an ItemMovePosition name, since Enum.Parse throws on other text. With no target,
		/// the item moves past its neighbour above or below; with a target, it lands Above or Below
		/// that target. Each branch finds targetIndex before removal, lowers it by one when the
		/// item starts above the target, removes the item, and raises the index by one for Below.
		/// </summary>
		private void OnItemMove(object sender, AjaxEventArgs e) {
			string itemId = e.ExtraParameters["itemId"];
			string identifier = e.ExtraParameters["parentId"];
			var parentUId = identifier == string.Empty ? Guid.Empty : new Guid(identifier);
			object item = Schema.FindItemByUId(new Guid(itemId));
			string position = e.ExtraParameters["position"];
			var schemaChangedEventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsMove
			};
			int index = -1;
			int count = 0;
			var itemEventArgs = new ProcessUserTaskSchemaItemEventArgs();
			// Ids not found among schema items are treated as method arguments; if what the method
			// finds is not an argument, the handler ends.
			if (item == null) {
				SchemaMethod schemaMethod = Schema.FindMethodByArgumentUId(new Guid(itemId));
				item = schemaMethod.FindItemByUId(new Guid(itemId));
				var schemaMethodArgument = item as SchemaMethodArgument;
				if (schemaMethodArgument != null) {
					ItemMovePosition itemMovePosition = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), position);
					MetaItem targetItem = null;
					// For arguments the target test runs the other way from the other collections.
					// A target found only in the method is a sibling argument, and its position is
					// used. A target that is a schema item sends the argument Below the method's
					// last argument.
					if (!GuidUtilities.IsEmpty(parentUId)) {
						targetItem = Schema.FindItemByUId(parentUId);
						if (targetItem == null) {
							targetItem = schemaMethod.FindItemByUId(parentUId);
							index = schemaMethod.Arguments.IndexOf((SchemaMethodArgument)targetItem);
						} else {
							itemMovePosition = ItemMovePosition.Below;
							index = schemaMethod.Arguments.Count - 1;
							targetItem = schemaMethod.Arguments[index];
						}
					} else {
						index = schemaMethod.Arguments.IndexOf(schemaMethodArgument);
					}
					// With no target, the neighbour at index − 1 or index + 1 becomes the target,
					// so that position must exist. The first item cannot move Above this way, and
					// the last cannot move Below.
					if (targetItem == null) {
						switch (itemMovePosition) {
						case ItemMovePosition.Above:
							targetItem = schemaMethod.Arguments[index - 1];
							break;
						case ItemMovePosition.Below:
							targetItem = schemaMethod.Arguments[index + 1];
							break;
						}
					}
					// Worked example with [A, B, C, D], moving A Below C: targetIndex is 2, and
					// because A starts at 0 it drops to 1. Removal leaves [B, C, D], Below raises
					// the index to 2, and inserting gives [B, C, A, D].
					int targetIndex = schemaMethod.Arguments.IndexOf((SchemaMethodArgument)targetItem);
					if (schemaMethod.Arguments.IndexOf(schemaMethodArgument) < targetIndex) {
						targetIndex--;
					}
					schemaMethod.Arguments.Remove(schemaMethodArgument);
					// The target index is taken in the list without the moved item, so Below inserts
					// just after the target.
					if (itemMovePosition == ItemMovePosition.Below && targetIndex + 1 <= schemaMethod.Arguments.Count) {
						targetIndex++;
					}
					schemaMethod.Arguments.Insert(targetIndex, schemaMethodArgument);
					schemaChangedEventArgs.Items.Add(schemaMethodArgument);
					SchemaDataSource.Move(schemaMethodArgument.UId.ToString(), targetItem.UId.ToString(), itemMovePosition);
					OnSchemaChanged(schemaChangedEventArgs);
					// For arguments only the delete flag is set, and OnSelectedItem is raised only
					// in the other branch.
					itemEventArgs.CanDeleteItem = true;
				} else {
					return;
				}
			} else {
				// The finally block derives the move flags from index and count as they were
				// before the move. index is the target's position when parentId was given, and the
				// item's own position otherwise. When the item type matches no branch, count stays
				// 0 and both move flags are false.
				try {
					if (item is ProcessSchemaParameter) {
						var processSchemaParameter = item as ProcessSchemaParameter;
						ItemMovePosition itemMovePosition = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), position);
						MetaItem targetItem = null;
						if (!GuidUtilities.IsEmpty(parentUId)) {
							targetItem = Schema.FindItemByUId(parentUId);
							if (targetItem == null) {
								itemMovePosition = ItemMovePosition.Below;
								// When parentId names no schema item, the parameter goes Below the
								// last parameter.
								index = Schema.Parameters.Count - 1;
								targetItem = Schema.Parameters[index];
							}
							index = Schema.Parameters.IndexOf((ProcessSchemaParameter)targetItem);
						} else {
							index = Schema.Parameters.IndexOf(processSchemaParameter);
						}
						count = Schema.Parameters.Count;
						if (targetItem == null) {
							if (itemMovePosition == ItemMovePosition.Above) {
								targetItem = Schema.Parameters[index - 1];
							} else if (itemMovePosition == ItemMovePosition.Below) {
								targetItem = Schema.Parameters[index + 1];
							}
						}
						int targetIndex = Schema.Parameters.IndexOf((ProcessSchemaParameter)targetItem);
						if (Schema.Parameters.IndexOf(processSchemaParameter) < targetIndex) {
							targetIndex--;
						}
						Schema.Parameters.Remove(processSchemaParameter);
						if (itemMovePosition == ItemMovePosition.Below && targetIndex + 1 <= Schema.Parameters.Count) {
							targetIndex++;
						}
						Schema.Parameters.Insert(targetIndex, processSchemaParameter);
						schemaChangedEventArgs.Items.Add(processSchemaParameter);
						SchemaDataSource.Move(processSchemaParameter.UId.ToString(), targetItem.UId.ToString(), itemMovePosition);
						OnSchemaChanged(schemaChangedEventArgs);
					} else if (item is SchemaMethod) {
						// The same reordering steps, applied to Schema.Methods.
						var schemaMethod = item as SchemaMethod;
						ItemMovePosition itemMovePosition = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), position);
						MetaItem targetItem = null;
						if (!GuidUtilities.IsEmpty(parentUId)) {
							targetItem = Schema.FindItemByUId(parentUId);
							if (targetItem == null) {
								itemMovePosition = ItemMovePosition.Below;
								index = Schema.Methods.Count - 1;
								targetItem = Schema.Methods[index];
							}
							index = Schema.Methods.IndexOf((SchemaMethod)targetItem);
						} else {
							index = Schema.Methods.IndexOf(schemaMethod);
						}
						count = Schema.Methods.Count;
						if (targetItem == null) {
							if (itemMovePosition == ItemMovePosition.Above) {
								targetItem = Schema.Methods[index - 1];
							} else if (itemMovePosition == ItemMovePosition.Below) {
								targetItem = Schema.Methods[index + 1];
							}
						}
						int targetIndex = Schema.Methods.IndexOf((SchemaMethod)targetItem);
						if (Schema.Methods.IndexOf(schemaMethod) < targetIndex) {
							targetIndex--;
						}
						Schema.Methods.Remove(schemaMethod);
						if (itemMovePosition == ItemMovePosition.Below && targetIndex + 1 <= Schema.Methods.Count) {
							targetIndex++;
						}
						Schema.Methods.Insert(targetIndex, schemaMethod);
						schemaChangedEventArgs.Items.Add(schemaMethod);
						SchemaDataSource.Move(schemaMethod.UId.ToString(), targetItem.UId.ToString(), itemMovePosition);
						OnSchemaChanged(schemaChangedEventArgs);
					} else if (item is SchemaLocalizableString) {
						// The same reordering steps, applied to Schema.LocalizableStrings.
						var schemaLocalizableString = item as SchemaLocalizableString;
						ItemMovePosition itemMovePosition = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), position);
						MetaItem targetItem = null;
						if (!GuidUtilities.IsEmpty(parentUId)) {
							targetItem = Schema.FindItemByUId(parentUId);
							if (targetItem == null) {
								itemMovePosition = ItemMovePosition.Below;
								index = Schema.LocalizableStrings.Count - 1;
								targetItem = Schema.LocalizableStrings[index];
							}
							index = Schema.LocalizableStrings.IndexOf((SchemaLocalizableString)targetItem);
						} else {
							index = Schema.LocalizableStrings.IndexOf(schemaLocalizableString);
						}
						count = Schema.LocalizableStrings.Count;
						if (targetItem == null) {
							if (itemMovePosition == ItemMovePosition.Above) {
								targetItem = Schema.LocalizableStrings[index - 1];
							} else if (itemMovePosition == ItemMovePosition.Below) {
								targetItem = Schema.LocalizableStrings[index + 1];
							}
						}
						int targetIndex = Schema.LocalizableStrings.IndexOf((SchemaLocalizableString)targetItem);
						if (Schema.LocalizableStrings.IndexOf(schemaLocalizableString) < targetIndex) {
							targetIndex--;
						}
						Schema.LocalizableStrings.Remove(schemaLocalizableString);
						if (itemMovePosition == ItemMovePosition.Below && targetIndex + 1 <= Schema.LocalizableStrings.Count) {
							targetIndex++;
						}
						Schema.LocalizableStrings.Insert(targetIndex, schemaLocalizableString);
						schemaChangedEventArgs.Items.Add(schemaLocalizableString);
						SchemaDataSource.Move(schemaLocalizableString.UId.ToString(), targetItem.UId.ToString(), itemMovePosition);
						OnSchemaChanged(schemaChangedEventArgs);
					} else if (item is SchemaUsing) {
						// The same reordering steps, applied to Schema.Usings.
						var schemaUsing = item as SchemaUsing;
						ItemMovePosition itemMovePosition = (ItemMovePosition)Enum.Parse(typeof(ItemMovePosition), position);
						MetaItem targetItem = null;
						if (!GuidUtilities.IsEmpty(parentUId)) {
							targetItem = Schema.FindItemByUId(parentUId);
							if (targetItem == null) {
								itemMovePosition = ItemMovePosition.Below;
								index = Schema.Usings.Count - 1;
								targetItem = Schema.Usings[index];
							}
							index = Schema.Usings.IndexOf((SchemaUsing)targetItem);
						} else {
							index = Schema.Usings.IndexOf(schemaUsing);
						}
						count = Schema.Usings.Count;
						if (targetItem == null) {
							if (itemMovePosition == ItemMovePosition.Above) {
								targetItem = Schema.Usings[index - 1];
							} else if (itemMovePosition == ItemMovePosition.Below) {
								targetItem = Schema.Usings[index + 1];
							}
						}
						int targetIndex = Schema.Usings.IndexOf((SchemaUsing)targetItem);
						if (Schema.Usings.IndexOf(schemaUsing) < targetIndex) {
							targetIndex--;
						}
						Schema.Usings.Remove(schemaUsing);
						if (itemMovePosition == ItemMovePosition.Below && targetIndex + 1 <= Schema.Usings.Count) {
							targetIndex++;
						}
						Schema.Usings.Insert(targetIndex, schemaUsing);
						schemaChangedEventArgs.Items.Add(schemaUsing);
						SchemaDataSource.Move(schemaUsing.UId.ToString(), targetItem.UId.ToString(), itemMovePosition);
						OnSchemaChanged(schemaChangedEventArgs);
					}
				} finally {
					if (count == 0) {
						itemEventArgs.CanMoveUpItem = false;
						itemEventArgs.CanMoveDownItem = false;
					} else {
						itemEventArgs.CanMoveUpItem = (index > 0);
						itemEventArgs.CanMoveDownItem = (index < count - 1);
					}
					itemEventArgs.CanDeleteItem = true;
				}
				if (OnSelectedItem != null) {
					OnSelectedItem(this, itemEventArgs);
				}
			}
			// Reselects the moved item; parentUId is passed as text and is Guid.Empty when no
			// parentId was posted.
			SelectItem(parentUId.ToString(), itemId);
		}

		/// <summary>
		/// Adjusts a selected parameter's class descriptor in place before it is serialized. For an
		/// inherited parameter, properties become read-only unless they allow inherited edits.
		/// SourceValue opens without the mapping window, and it is read-only when its source is set
		/// and was last marked by another schema. Each values provider receives the parameter's
		/// data value type, this schema's UId and the manager name.
		/// </summary>
		private void UpdateExtraParameters(DesignModeClassDescriptor descriptor,
			ProcessSchemaParameter selectedParameter) {
			foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.Properties) {
				if (!propertyDescriptor.AllowEditInherited && selectedParameter.IsInherited) {
					propertyDescriptor.IsReadOnly = true;
				}
				if (propertyDescriptor.Name == "SourceValue") {
					propertyDescriptor.Editor += ";hideMappingWindow=true";
					if (selectedParameter.SourceValue.Source != ProcessSchemaParameterValueSource.None
						&& selectedParameter.SourceValue.ModifiedInSchemaUId != Schema.UId) {
						propertyDescriptor.IsReadOnly = true;
					}
				}
				if (propertyDescriptor.ValuesProvider != null) {
					Dictionary<string, string> extraParameters = propertyDescriptor.ValuesProvider.ExtraParameters;
					extraParameters["dataValueTypeId"] = selectedParameter.DataValueTypeUId.ToString();
					extraParameters["schemaUId"] = Schema.UId.ToString();
					extraParameters["schemaManagerName"] = "ProcessUserTaskSchemaManager";
				}
			}
		}

		/// <summary>
		/// Answers a selection on the client tree. The selected id resolves to the schema, a schema
		/// item, a method argument, or nothing. For each case the handler fills
		/// ProcessUserTaskSchemaItemEventArgs and raises OnSelectedItem. It then sends
		/// onSelectionChangedResponse with the class name and, if requested, the serialized
		/// descriptor, and loads the item's property values.
		/// </summary>
		private void OnSelectionChanged(object sender, AjaxEventArgs e) {
			string itemId = e.ExtraParameters["selectedItemId"];
			string usageTypeName = e.ExtraParameters["usageType"];
			// A usageType of "availiable", in any letter case, shows both Designer and Client
			// properties; any other text shows Client properties only.
			var usageType = usageTypeName.ToLower() == "availiable"
				? DesignModeUsageType.Designer | DesignModeUsageType.Client
				: DesignModeUsageType.Client;
			string identifier = itemId;
			Type type;
			object item;
			// JSON null, sent as the descriptor when the id matches nothing.
			string serializedDescriptor = Json.Serialize(null);
			int index = -1;
			int count = 0;
			var itemEventArgs = new ProcessUserTaskSchemaItemEventArgs();
			DesignModeClassDescriptor designModeClassDescriptor = null;
			bool isSchemaSelected = itemId == Schema.UId.ToString();
			try {
				if (isSchemaSelected) {
					type = Schema.GetType();
					identifier = Schema.UId.ToString();
					item = Schema;
					// The root schema cannot be added to, deleted or moved.
					itemEventArgs.CanAddItem = false;
					itemEventArgs.CanDeleteItem = false;
					itemEventArgs.CanMoveUpItem = false;
					itemEventArgs.CanMoveDownItem = false;
				} else {
					item = Schema.FindItemByUId(new Guid(itemId));
					if (item != null) {
						type = item.GetType();
						if (item is ProcessSchemaParameter) {
							index = Schema.Parameters.IndexOf((ProcessSchemaParameter)item);
							count = Schema.Parameters.Count;
							designModeClassDescriptor = GetClassDescriptor(type, usageType, item as IMetaItem);
							UpdateExtraParameters(designModeClassDescriptor, (ProcessSchemaParameter)item);
						} else if (item is SchemaMethod) {
							index = Schema.Methods.IndexOf((SchemaMethod)item);
							count = Schema.Methods.Count;
							designModeClassDescriptor = GetClassDescriptor(type, usageType, item as IMetaItem);
							// A selected method has the IsOverride property removed from its
							// descriptor.
							DesignModePropertyDescriptor propertyDescriptor = designModeClassDescriptor.Properties.FindByName("IsOverride");
							designModeClassDescriptor.Properties.Remove(propertyDescriptor);
						} else if (item is SchemaLocalizableString) {
							// For localizable strings and usings only the position is computed
							// here; their descriptor is built after the try block.
							index = Schema.LocalizableStrings.IndexOf((SchemaLocalizableString)item);
							count = Schema.LocalizableStrings.Count;
						} else if (item is SchemaUsing) {
							index = Schema.Usings.IndexOf((SchemaUsing)item);
							count = Schema.Usings.Count;
						}
						itemEventArgs.CanDeleteItem = true;
					} else {
						// An id that matches neither a schema item nor a method argument sets all
						// action flags to false. The client then gets a response with an empty
						// type name and a null descriptor, and the property grid is emptied.
						SchemaMethod schemaMethod = Schema.FindMethodByArgumentUId(new Guid(itemId));
						if (schemaMethod != null) {
							item = schemaMethod.FindItemByUId(new Guid(itemId));
							type = item.GetType();
							index = schemaMethod.Arguments.IndexOf((SchemaMethodArgument)item);
							count = schemaMethod.Arguments.Count;
							itemEventArgs.CanDeleteItem = true;
						} else {
							itemEventArgs.CanDeleteItem = false;
							itemEventArgs.CanMoveUpItem = false;
							itemEventArgs.CanMoveDownItem = false;
							if (OnSelectedItem != null) {
								OnSelectedItem(this, itemEventArgs);
							}
							ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', {3});", new object[] {
								ClientID,
								HttpUtility.JavaScriptStringEncode(itemId),
								null,
								serializedDescriptor
							});
							PropertyDataSource.Clear();
							return;
						}
					}
				}
			} finally {
				// Example with three parameters: selecting index 0 gives CanMoveUp false and
				// CanMoveDown true, and index 2 gives the reverse. A lone item (count 1) can move
				// neither way, and count 0, as for the schema, leaves both flags false.
				if (count == 0) {
					itemEventArgs.CanMoveUpItem = false;
					itemEventArgs.CanMoveDownItem = false;
				} else {
					itemEventArgs.CanMoveUpItem = (index > 0);
					itemEventArgs.CanMoveDownItem = (index < count - 1);
				}
			}
			if (OnSelectedItem != null) {
				OnSelectedItem(this, itemEventArgs);
			}
			if (designModeClassDescriptor == null) {
				designModeClassDescriptor = GetClassDescriptor(type, usageType, item as IMetaItem);
			}
			// A partial schema's own descriptor loses ExecuteBody.
			if (isSchemaSelected && Schema.IsPartial) {
				HideExecuteBodyInPartial(designModeClassDescriptor);
			}
			// requireTypeDescriptor must parse as a bool. When it is false the client receives a
			// null descriptor, but the property values are still loaded.
			bool requireTypeDescriptor = bool.Parse(e.ExtraParameters["requireTypeDescriptor"]);
			serializedDescriptor = requireTypeDescriptor ? GetSerializedDescriptor(designModeClassDescriptor) : Json.Serialize(null);
			// identifier equals itemId except for the schema, where it is Schema.UId as text.
			ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', '{3}', {4});", new object[] {
				ClientID,
				HttpUtility.JavaScriptStringEncode(identifier),
				HttpUtility.JavaScriptStringEncode(itemId),
				designModeClassDescriptor.ClassType.Name,
				serializedDescriptor
			});
			LoadPropertyValues(item, designModeClassDescriptor);
		}

		/// <summary>
		/// Adds the schema's PackageUId to the extra parameters of the entity-schema and
		/// page-schema values providers, then serializes the descriptor with a converter bound to
		/// UserConnection.
		/// </summary>
		private string GetSerializedDescriptor(DesignModeClassDescriptor descriptor) {
			foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.Properties) {
				if (propertyDescriptor.ValuesProvider != null && (propertyDescriptor.ValuesProvider is EntitySchemaManagerUIdValuesProvider || propertyDescriptor.ValuesProvider is PageSchemaManagerExceptedUIdValuesProvider)) {
					propertyDescriptor.ValuesProvider.ExtraParameters["PackageUId"] = Schema.PackageUId.ToString();
				}
			}
			return Json.Serialize(descriptor, new DesignModeClassDescriptorJsonConverter(UserConnection));
		}


		/// <summary>
		/// Добавляет корневой узел схемы в источник данных элементов схемы.
		/// </summary>
		private void InitializeDesignerProcessUserTaskSchema() {
			Entity node = SchemaDataSource.CreateRow(true);
			node.SetColumnValue("UId", Schema.UId);
			node.SetColumnValue("Name", Schema.Name);
			node.SetColumnValue("Caption", GetCaption(Schema));
			// A null ParentUId makes this the top row of the hierarchy set up in
			// InitializeSchemaDataSourceHierarchicalColumn.
			node.SetColumnValue("ParentUId", null);
			node.SetColumnValue("TypeName", "ProcessUserTaskSchema");
			SchemaDataSource.Add(node);
		}

		/// <summary>
		/// Инициализирует источник данных элементов схемы.
		/// </summary>
		/// <param name="schema">Инициализируемая схема.</param>
		private void InitializeSchemaDataSource(ProcessUserTaskSchema schema) {
			// Groups are added in a fixed order, Parameters, Methods, LocalizableStrings and
			// Usings, each followed by its items. Each group row's UId is read back from the row
			// so items can be parented to it, and rows are added without reloading.
			Entity node = GetNodeRow(ParametersGroup);
			var parametersUId = new Guid(node.GetColumnValue("UId").ToString());
			SchemaDataSource.Add(node);
			foreach (ProcessSchemaParameter parameter in schema.Parameters) {
				AddSchemaDataSourceRow(parameter, parametersUId, false);
			}
			AddSchemaMethodsGroup();
			foreach (SchemaMethod method in schema.Methods) {
				// A method row is shown when the schema is not partial or the method is in
				// DesignSchemaMethods. A partial schema therefore shows only design methods, the
				// same split that ShowPartialMethods and HidePartialMethods apply later.
				bool isNotDesignMethod = !ProcessUserTaskSchema.DesignSchemaMethods.Contains(method.Name);
				if (!schema.IsPartial || !isNotDesignMethod) {
					AddSchemaDataSourceRow(method, MethodsGroupUId, false);
					if (method.Arguments.Count != 0) {
						foreach (SchemaMethodArgument argument in method.Arguments) {
							AddSchemaDataSourceRow(argument, method.UId, false);
						}
					}
				}
			}
			Entity localizableStringsNode = GetNodeRow(LocalizableStringsGroup);
			var lSUId = new Guid(localizableStringsNode.GetColumnValue("UId").ToString());
			SchemaDataSource.Add(localizableStringsNode);
			foreach (SchemaLocalizableString localizableString in schema.LocalizableStrings) {
				AddSchemaDataSourceRow(localizableString, lSUId, false);
			}
			Entity usingsNode = GetNodeRow(UsingsGroup);
			var usingsUId = new Guid(usingsNode.GetColumnValue("UId").ToString());
			SchemaDataSource.Add(usingsNode);
			foreach (SchemaUsing schemaUsing in schema.Usings) {
				AddSchemaDataSourceRow(schemaUsing, usingsUId, false);
			}
		}

		/// <summary>
		/// The Methods group row gets the fixed MethodsGroupUId in place of the UId GetNodeRow
		/// derived.
		/// </summary>
		private void AddSchemaMethodsGroup() {
			Entity node = GetNodeRow(MethodsGroup);
			node.SetColumnValue("UId", MethodsGroupUId);
			SchemaDataSource.Add(node);
		}

		/// <summary>
		/// Builds, without adding, a group row for the schema property named propertyName. The name
		/// must be a public property of the schema's runtime type. Outside Name caption mode it
		/// must also have a descriptor in DesignItemDescriptor. The row's UId comes from
		/// MetaUtilities.GetObjectPropertyUId, its parent is the schema row, and its TypeName is
		/// the group name.
		/// </summary>
		private Entity GetNodeRow(string propertyName) {
			Entity entity = SchemaDataSource.CreateRow(true);
			Guid objectPropertyUId = MetaUtilities.GetObjectPropertyUId(Schema, propertyName);
			string nodeUId = objectPropertyUId.ToString();
			PropertyInfo property = Schema.GetType().GetProperty(propertyName);
			DesignModePropertyDescriptor designModePropertyDescriptor = DesignItemDescriptor.Properties.FindByName(propertyName);
			string caption;
			// The caption is the property name in Name mode; otherwise it is the descriptor's
			// caption when that is not empty, else the property name.
			if (Settings.StructureCaptionMode == StructureCaptionModes.Name) {
				caption = property.Name;
			} else {
				caption = (!LocalizableString.IsNullOrEmpty(designModePropertyDescriptor.Caption) ? designModePropertyDescriptor.Caption.Value : property.Name);
			}
			entity.SetColumnValue("UId", nodeUId);
			entity.SetColumnValue("Name", property.Name);
			entity.SetColumnValue("Caption", caption);
			entity.SetColumnValue("ParentUId", Schema.UId.ToString());
			entity.SetColumnValue("TypeName", propertyName);
			return entity;
		}

		/// <summary>
		/// Removes ExecuteBody from the descriptor, in place, only while Schema.IsPartial is true.
		/// </summary>
		private void HideExecuteBodyInPartial(DesignModeClassDescriptor descriptor) {
			if (Schema.IsPartial) {
				DesignModePropertyDescriptor propertyDescriptor = descriptor.Properties.FindByName("ExecuteBody");
				descriptor.Properties.Remove(propertyDescriptor);
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Изменяет стандартную структуру таблицы, если это необходимо.
		/// </summary>
		protected override void InitializeSchemaDataSourceHierarchicalColumn() {
			// Makes ParentUId the hierarchical column and adds it as a hidden Guid column, which
			// lets rows nest as root, group and item.
			DataSourceStructure defStructure = SchemaDataSource.DefStructure;
			defStructure.HierarchicalColumnName = "ParentUId";
			var dataValueTypeManager = (DataValueTypeManager)UserConnection.AppManagerProvider.GetManager("DataValueTypeManager");
			var dataSourceStructureColumn = new DataSourceStructureColumn {
				Name = "ParentUId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Guid"),
				Caption = (LocalizableString)"Родитель",
				IsVisible = false
			};
			defStructure.AddColumn(dataSourceStructureColumn);
		}

		/// <inheritdoc />
		protected override void InitializeInternalAjaxEvents() {
			// Base events are set up first. Each event then gets its handler and the extra
			// parameters whose names are the keys the handler reads from e.ExtraParameters; for
			// example, ItemMove reads parentId, itemId and position.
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
			AjaxEvents.ItemMove.Event += OnItemMove;
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("parentId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.Event += OnSelectionChanged;
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("selectedItemId", "selectedItemId", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("requireTypeDescriptor", "requireTypeDescriptor", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("usageType", "usageType", ParameterMode.Raw));
		}

		/// <inheritdoc />
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			// During Ajax requests the script include is not registered; it is added only on full
			// page renders.
			if (Ext.IsAjaxRequest) {
				return;
			}
			ScriptManager.RegisterClientScriptIncludeInternal(typeof(ProcessUserTaskSchemaDesignModeManager),
				"rm=Norlelia.UI.WebControls&r=schemadesignmodemanager.js");
		}

		/// <inheritdoc />
		protected override void SetPropertyDataSourceStructure(DesignModeClassDescriptor descriptor,
			IEnumerable<string> skipPropertiesNames) {
			// ExecuteBody is removed before the base class builds the property data source
			// structure, so a partial schema gets a property grid without it.
			HideExecuteBodyInPartial(descriptor);
			base.SetPropertyDataSourceStructure(descriptor, skipPropertiesNames);
		}


		/// <summary>
		/// Falls back in order: the Caption in the current culture, then the Value in the current
		/// culture, then Name. For example, an empty caption with value "Hello" yields "Hello", and
		/// when both are empty the string's Name is used.
		/// </summary>
		protected virtual string GetCaption(SchemaLocalizableString item) {
			LocalizableString caption = (LocalizableString)ReflectionUtilities.GetPropertyValue(item, "Caption");
			string cultureValue = caption.GetCultureValue(GeneralResourceStorage.CurrentCulture, false);
			if (StringUtilities.IsNotNullOrEmpty(cultureValue)) {
				return cultureValue;
			}
			string valueCultureValue = item.Value.GetCultureValue(GeneralResourceStorage.CurrentCulture, false);
			if (!StringUtilities.IsNotNullOrEmpty(valueCultureValue)) {
				return item.Name;
			}
			return valueCultureValue;
		}

		/// <summary>
		/// In Name mode every item shows its Name. Otherwise localizable strings use the overload
		/// above and usings always use Name. Other items use their Caption in the current culture,
		/// falling back to Name when reading Caption throws, returns null, or has no text for the
		/// culture.
		/// </summary>
		protected virtual string GetCaption(MetaItem item) {
			if (Settings.StructureCaptionMode == StructureCaptionModes.Name) {
				return item.Name;
			}
			var schemaLocalizableString = item as SchemaLocalizableString;
			if (schemaLocalizableString != null) {
				return GetCaption(schemaLocalizableString);
			}
			if (item is SchemaUsing) {
				return item.Name;
			}
			LocalizableString caption;
			try {
				caption = (LocalizableString)ReflectionUtilities.GetPropertyValue(item, "Caption");
			}
			catch {
				return item.Name;
			}
			if (caption == null) {
				return item.Name;
			}
			string cultureValue = caption.GetCultureValue(GeneralResourceStorage.CurrentCulture, false);
			if (!StringUtilities.IsNotNullOrEmpty(cultureValue)) {
				return item.Name;
			}
			return cultureValue;
		}

		/// <summary>
		/// The root row follows the same rule: it shows Name in Name mode or when Caption.Value is
		/// empty.
		/// </summary>
		protected virtual string GetCaption(ProcessUserTaskSchema schema) {
			if (Settings.StructureCaptionMode == StructureCaptionModes.Name) {
				return schema.Name;
			}
			if (string.IsNullOrEmpty(schema.Caption.Value)) {
				return schema.Name;
			}
			return schema.Caption.Value;
		}

		#endregion

		#region Methods: Public

		/// <inheritdoc />
		public override void Initialize() {
			// After the base setup, client-side changes in the property data source call
			// onPropertyDataSourceDataChanged(row, columnName) on this control's client object,
			// which is located by ClientID.
			base.Initialize();
			PropertyDataSource.AjaxEvents.DataChanged.OnClientEvent =
				string.Format("{0}.onPropertyDataSourceDataChanged("
					+ "row, columnName);", ClientID);
		}

		#endregion
	}
}
