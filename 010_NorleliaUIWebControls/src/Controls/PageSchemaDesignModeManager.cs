/*
 * Serves the server side of a page-schema visual designer. Each Ajax request from the client
 * designer (add, remove, move, select, property change) changes the schema's control tree, keeps a
 * flat hierarchical tree data source (SchemaDataSource, rows linked by UId and ParentId) in step,
 * and queues callback scripts on the client manager object through ScriptManager. New controls and
 * inner-property items are built from PageSchemaControlType prefabs, given fresh UIds and ids, and
 * serialized into an initial config that is sent to the client. A control's place can be recorded
 * in several lists at once: its parent's Controls, a Container's Items, an inner-property IList,
 * and a clone in the Page control tree. Add, move and remove therefore update each of these in
 * turn. InitializeInternalAjaxEvents wires the handlers, and the parameter names it registers are
 * the keys each handler reads from ExtraParameters.
 */
namespace Norlelia.UI.WebControls.Controls {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Web;
    using System.Web.UI;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Norlelia.Common;
    using Norlelia.Common.Json;
    using Norlelia.Core;
    using Norlelia.Core.Configuration;
    using Norlelia.Core.Entities;
    using Norlelia.Core.Process;
    using Norlelia.UI.WebControls;
    using Norlelia.UI.WebControls.Utilities;
    using Norlelia.UI.WebControls.Utilities.Json.Converters;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
#pragma warning disable 1591

    /// <summary>
    /// Designer manager for PageSchema objects. It turns client drag, drop, select and edit
    /// requests into changes on Schema, SchemaDataSource and the Page clone tree, and answers each
    /// handled request with a script call on the client object named by ClientID.
    /// </summary>
    [InstanceOf(ClassName = "Norlelia.PageSchemaDesignModeManager")]
	public class PageSchemaDesignModeManager : SchemaDesignModeManager<PageSchema, PageSchemaDesignerSettings> {
		/// <summary>
		/// One converter instance is shared by every manager, since the field is static.
		/// CreateSchemaDataSourceRow uses it to turn a control type's dependence collection into
		/// the JSON text stored in the "Dependences" column.
		/// </summary>
		private static readonly PageSchemaControlTypeDependenceCollectionJsonConverter _converter =
				new PageSchemaControlTypeDependenceCollectionJsonConverter();

		#region Properies
		/// <summary>
		/// XType идентификатор.
		/// </summary>
		public override string XTypeName {
			get {
				return "pageschemadesignmodemanager";
			}
		}

		/// <summary>
		/// Backing field for the lazy lookup below. It stays null until the first access that
		/// resolves a manager.
		/// </summary>
		private PageSchemaControlTypeManager _pageSchemaControlTypeManager;
		/// <summary>
		/// Менеджер типов элементов управления.
		/// </summary>
		public PageSchemaControlTypeManager PageSchemaControlTypeManager {
			get {
				// The manager comes from the application-wide ManagerProvider stored under
				// "AppManagerProvider". The as-cast yields null when the registered object is of
				// another type; a null result is not cached, so the lookup is repeated on the next
				// access.
				if (_pageSchemaControlTypeManager == null) {
					_pageSchemaControlTypeManager = ((ManagerProvider)Context.Application["AppManagerProvider"]).GetManager(
							"PageSchemaControlTypeManager") as PageSchemaControlTypeManager;
				}
				return _pageSchemaControlTypeManager;
			}
		}

		/// <summary>
		/// Fixed UId for the synthetic "Parameters" group node. InitializePageSchemaPagameters uses
		/// it as that row's UId, and AddPageSchemaParameterDataSourceRow uses it as the ParentId of
		/// every parameter row, so the value must stay the same across requests for the tree links
		/// to hold.
		/// </summary>
		public Guid ParametersGroupUId {
			get {
				return new Guid("{842D44B5-3CE2-4A35-AFD8-516B837FF1DC}");
			}
		}
		#endregion

		#region Methods: Private
		/// <summary>
		/// A PageContainer reports false even though it may implement IContainerControl. The result
		/// fills the IsContainer column of tree rows.
		/// </summary>
		private static bool ControlIsContainer(IDesignItem control) {
			return (!(control is PageContainer)) && (control is IContainerControl);
		}
		/// <summary>
		/// Создает дизайнируемый элемент на основе имени типа переданного объекта
		/// <paramref name="controlType"/>.
		/// </summary>
		/// <param name="controlType">Описатель типа создаваемого элемента.</param>
		/// <returns>Ссылка на созданный элемент.</returns>
		/// <exception cref="UnsupportedTypeException">Сгенерировано исключение UnsupportedTypeException.</exception>
		private IDesignItem CreateDesignItem(PageSchemaControlType controlType, out string initialSerializationConfig) {
			// Creates the item through the parameterless constructor of WebControlType, applies
			// default properties, assigns a UId, and gives it a unique name and caption. It then
			// re-identifies every inner property recursively and serializes the finished item with
			// DesignItemJsonConverter into the out string. UnsupportedTypeException is thrown when
			// an inner property getter returns something that is not an IDesignItem. The out
			// parameter is assigned first because C# requires it on every return path.
			initialSerializationConfig = string.Empty;
			IDesignItem control = (IDesignItem) Activator.CreateInstance(controlType.WebControlType);
			AddDesignItemDefaultProperties(control);
			ControlUtilities.SetDesignItemUId(control);
			Schema.SetUniqueNameAndCaptionForItem(control, controlType);
			foreach (DesignModePropertyDescriptor descriptor in controlType.Descriptor.InnerProperties) {
				IDesignItem innerPropertyItem = descriptor.PropertyInfo.GetValue(control, null) as IDesignItem;
				if (innerPropertyItem == null) {
					throw new UnsupportedTypeException("IDesignItem");
				}
				InitializeInnerProperties(innerPropertyItem);
			}
			using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture)) {
				using (JsonTextWriter writer = new JsonTextWriter(stringWriter)) {
					// With unquoted names the output has the shape {id:"x"} rather than
					// {"id":"x"}. That is a JavaScript object literal, not strict JSON, and it is
					// later spliced into a script as the initialConfig of GetCreateControlConfig.
					writer.QuoteName = false;
					var converter = new DesignItemJsonConverter();
					// The converter receives the item and its control type together in one list
					// instead of as a single value.
					var writeParams = new ArrayList { control, controlType };
					// Delegate.Combine appends this manager's GetClassDescriptor to any delegate
					// the converter already holds; if none is set, the result is this delegate
					// alone. For a multicast delegate with a return value, invoking it returns the
					// last delegate's result, so descriptors from this manager take effect.
					converter.ClassDescriptor = (DesignItemJsonConverter.GetClassDescriptor)Delegate.Combine(
							converter.ClassDescriptor, new DesignItemJsonConverter.GetClassDescriptor(GetClassDescriptor));
					converter.WriteJson(writer, writeParams, null);
					// The text is read while the writer is still inside its using block.
					initialSerializationConfig = stringWriter.GetStringBuilder().ToString();
				}
			}
			return control;
		}

		/// <summary>
		/// Создает дизайнируемый элемент на основе имени типа переданного объекта
		/// <paramref name="controlType"/>.
		/// </summary>
		/// <param name="controlType">Описатель типа создаваемого элемента.</param>
		/// <returns>Ссылка на созданный элемент.</returns>
		/// <exception cref="UnsupportedTypeException">Сгенерировано исключение UnsupportedTypeException.</exception>
		private PageControl CreateControl(PageSchemaControlType controlType, out string initialSerializationConfig) {
			// Same steps as CreateDesignItem, but typed for PageControl and with the UId and ID
			// assigned inline. Defaults are applied before SetUniqueNameAndCaptionForItem runs,
			// and the inner properties are re-identified before serialization so the initial
			// config carries the new ids.
			initialSerializationConfig = string.Empty;
			PageControl control = (PageControl) Activator.CreateInstance(controlType.WebControlType);
			control.UId = Guid.NewGuid();
			// The ID is "c" followed by the 32 hex digits of the GUID in "N" form, so it starts
			// with a letter. For example, UId 0f8f… becomes "c0f8f…". MoveControl relies on this
			// form when it retries a lookup with the "c" prefix.
			control.ID = "c" + control.UId.ToString("N");
			AddDesignItemDefaultProperties(control);
			Schema.SetUniqueNameAndCaptionForItem(control, controlType);
			foreach (DesignModePropertyDescriptor descriptor in controlType.Descriptor.InnerProperties) {
				IDesignItem property = descriptor.PropertyInfo.GetValue(control, null) as IDesignItem;
				if (property == null) {
					throw new UnsupportedTypeException("IDesignItem");
				}
				InitializeInnerProperties(property);
			}
			using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture)) {
				using (JsonTextWriter writer = new JsonTextWriter(stringWriter)) {
					writer.QuoteName = false;
					var converter = new DesignItemJsonConverter();
					var writeParams = new ArrayList { control, controlType };
					converter.ClassDescriptor = (DesignItemJsonConverter.GetClassDescriptor)Delegate.Combine(
							converter.ClassDescriptor, new DesignItemJsonConverter.GetClassDescriptor(GetClassDescriptor));
					converter.WriteJson(writer, writeParams, null);
					initialSerializationConfig = stringWriter.GetStringBuilder().ToString();
				}
			}
			return control;
		}

		/// <summary>
		/// Инициализирует свойство дизайнируемого элемента: для свойства создает уникальный id, рекурсивно инициализирует все внутренние
		/// свойства этого свойства.
		/// </summary>
		/// <param name="property">Свойство дизайнируемого элемента.</param>
		private void InitializeInnerProperties(IDesignItem property) {
			// Works depth first. The property gets a new UId and a "c"+N-form ID, then each of its
			// own inner properties is processed the same way. If the property is a collection,
			// items whose Name is empty receive a unique name and caption from the control type
			// whose name equals the item's CLR type name, an ID equal to that name, and this
			// schema's UId as both created-in and modified-in schema. Items that already have a
			// name keep their identity.
			property.UId = Guid.NewGuid();
			property.ID = "c" + property.UId.ToString("N");
			var propertyDescriptor = GetClassDescriptor(property.GetType(), property as IMetaItem);
			foreach (DesignModePropertyDescriptor innerItem in propertyDescriptor.InnerProperties) {
				var innerProperty = innerItem.PropertyInfo.GetValue(property, null) as IDesignItem;
				InitializeInnerProperties(innerProperty);
			}
			if (property is IEnumerable) {
				var enumerable = property as IEnumerable;
				foreach (IDesignItem item in enumerable) {
					if (item.Name.Equals(string.Empty)) {
						string controlType = item.GetType().Name;
						var designControlType = PageSchemaControlTypeManager.FindInstanceByName(controlType);
						Schema.SetUniqueNameAndCaptionForItem(item, designControlType);
						// Collection items use their generated name as ID. Controls instead get
						// "c" plus their GUID.
						item.ID = item.Name;
						item.CreatedInSchemaUId = Schema.UId;
						item.ModifiedInSchemaUId = Schema.UId;
					}
				}
			}
		}

		/// <summary>
		/// Устанавливает свойство PageControl.IsDesignMode для всех дочерних элементов page control.
		/// </summary>
		/// <param name="pageControl">Page control, для которого будет задано свойство IsDesignMode.</param>
		private void InitializeDesignerPageControl(PageControl pageControl) {
			// For a WebControl, sets design mode on both the server flag and the client config and
			// turns off callback script monitoring. A ControlLayout that is not a PageContainer
			// also gets client handlers that forward drop, select, move and remove to this
			// manager's client object, plus a drag-drop mode. For example, with ClientID "mgr" the
			// select handler becomes "mgr.onItemSelect(controlLayoutId, controlId)". Recursion
			// then visits every child that is a PageControl, even when the current control is not
			// a WebControl.
			WebControl webControl = pageControl as WebControl;
			if (webControl != null) {
				var controlLayout = pageControl as ControlLayout;
				if (controlLayout != null && !(controlLayout is PageContainer)) {
					controlLayout.AjaxEvents.ItemsDrop.OnClientEvent = string.Format(
							"{0}.onItemsDrop(controlLayoutId,data,position,targetControlId,movePosition)", ClientID);
					controlLayout.AjaxEvents.BeforeControlSelect.OnClientEvent = string.Format(
							"{0}.onItemSelect(controlLayoutId, controlId)", ClientID);
					controlLayout.AjaxEvents.BeforeControlMove.OnClientEvent = string.Format(
							"{0}.onBeforeControlMove(controlLayoutId, controlId,position,targetControlId,movePosition)", ClientID);
					controlLayout.AjaxEvents.BeforeRemove.OnClientEvent = string.Format(
							"{0}.onBeforeControlRemove(el,component)", ClientID);
					// The value already contains the quotes, so the emitted config reads
					// dragDropMode:"dragdrop".
					controlLayout.CustomConfig.Add(new ConfigItem("dragDropMode", "\"dragdrop\""));
				}
				webControl.CustomConfig.Add(new ConfigItem("designMode", "true"));
				pageControl.IsDesignMode = true;
				webControl.AllowCallbackScriptMonitoring = false;
			}
			foreach(Control control in pageControl.Controls) {
				var innerControl = control as PageControl;
				if (innerControl != null) {
					InitializeDesignerPageControl(innerControl);
				}
			}
		}

		/// <summary>
		/// Определяет, можно ли иерархически раскрывать переданный DesignItem.
		/// </summary>
		/// <param name="item">DesignItem.</param>
		/// <returns>Признак, можно ли раскрывать item.</returns>
		private bool GetIsExpandable(IDesignItem item) {
			// A PageControl is expandable when it has child Controls, when it has more than one
			// inner property, or when it has inner properties that are not the
			// single-inner-property shape. Trace: no children, one inner property,
			// CheckForOnesInnerProperty true gives (false || (true && false)) || false, which is
			// false. A list is expandable when it has items. Any other item is expandable when it
			// has at least one inner property.
			var descriptor = GetClassDescriptor(item.GetType(), item as IMetaItem);
			var pageControl = item as PageControl;
			bool isOneInnerProperty = CheckForOnesInnerProperty(item);
			if (pageControl != null) {
				return ((pageControl.Controls.Count > 0) || ((descriptor.InnerProperties.Count > 0) && !isOneInnerProperty)) || descriptor.InnerProperties.Count > 1;
			}
			var list = item as IList;
			if (list != null) {
				return list.Count > 0;
			}
			return descriptor.InnerProperties.Count > 0;
		}

		/// <summary>
		/// Возвращает конфигурационный объект, необходимый для добавления нового элемента на форму дизайнере.
		/// </summary>
		/// <param name="parentControl">Родительский элемент управления.</param>
		/// <param name="control">Элемент управдения.</param>
		/// <param name="controlType">Префаб типа элемента.</param>
		/// <param name="position">Позиция вставки.</param>
		/// <returns>Конфигурационный объект.</returns>
		private string GetCreateControlConfig(PageControl parentControl, IDesignItem control, PageSchemaControlType controlType, int position,
				string initialConfig) {
			// Builds the JavaScript object literal passed to the client's onControlsAddResponse.
			// constructor is inserted unquoted, so InstanceOf is read as a client expression.
			// caption goes through Json.Serialize so it arrives quoted and escaped. initialConfig
			// is the raw text produced by CreateControl or CreateDesignItem. Doubled braces are
			// string.Format escapes for literal braces. The default listenersConfig is the
			// two-character literal "", which keeps the output valid when there are no listeners.
			string listenersConfig = "\"\"";
			string dragDropMode = string.Empty;
			// This matches the exact type name only, so subclasses of ControlLayout get no
			// listeners here, unlike the is-check in InitializeDesignerPageControl.
			if (control.GetType().Name == "ControlLayout") {
				// These listeners mirror the OnClientEvent strings set in
				// InitializeDesignerPageControl. beforecontrolmove and beforeremove return the
				// manager's result to the client caller.
				listenersConfig = string.Format(
					@"{{itemsdrop:{{fn:function(clId,data,pos,targetControlId,movePosition){{{0}.onItemsDrop(clId,data,pos,targetControlId,movePosition);}}}},beforecontrolselect:{{fn:function(controlLayoutId, controlId){{{0}.onItemSelect(controlLayoutId, controlId);}}}},beforecontrolmove:{{fn:function(controlLayoutId,controlId,position,targetControlId,movePosition){{return {0}.onBeforeControlMove(controlLayoutId,controlId,position,targetControlId,movePosition);}}}},beforeremove:{{fn:function(el,component){{return {0}.onBeforeControlRemove(el,component);}}}}}}",
					ClientID);
				dragDropMode = "dragdrop";
			}
			// A null parent produces parentId:'' in the config.
			string parentClientId = (parentControl == null) ? string.Empty : parentControl.ClientID;
			return string.Format(
					"{{parentId:'{0}', id:'{1}', constructor:{2}, index:{3}, dragDropMode:'{4}',listenersConfig:{5}, isControlVisible:{6}, caption:{7}, initialConfig:{8}}}",
					parentClientId,
					control.ID,
					controlType.InstanceOf,
					position,
					dragDropMode,
					listenersConfig,
					Json.Serialize(controlType.IsVisible),
					Json.Serialize((string) control.Caption),
					initialConfig
				);
		}

		/// <summary>
		/// Обработчик AJAX-события добавления дизайн-элементов.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы добавляемых элементов.</param>
		private void OnControlsAdd(object sender, AjaxEventArgs e) {
			// position goes through int.Parse, so a non-numeric value throws FormatException. data
			// is a JSON array with one object per dropped item, and each element must be a JObject
			// or the cast in the loop fails. Each element is either a prefab control (ControlType)
			// or a data-source column drop (DataSourceControlUId plus ColumnUId), or both. Every
			// added control is collected into one ItemsAdd schema-changed event, and afterwards
			// the last added control is selected.
			var id = e.ExtraParameters["parentId"];
			var data = e.ExtraParameters["data"];
			var position = int.Parse(e.ExtraParameters["position"]);
			var targetControlId = e.ExtraParameters["targetControlId"];
			var movePosition = e.ExtraParameters["movePosition"];
			PageControl parentControl = FindPageControl(id);
			JArray dataObject = (JArray) Json.Deserialize(data);
			PageControl addedControl = null;
			var eventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsAdd,
			};
			foreach (JObject itemToken in dataObject.Children()) {
				bool isControl = true;
				// isControl defaults to true when the key is absent. An explicit false means the
				// element carries only column data, and the control type is then taken from the
				// column's editor.
				if (itemToken["isControl"] != null) {
					isControl = itemToken.Value<bool>("isControl");
				}
				if (isControl) {
					var type = PageSchemaControlTypeManager.FindInstanceByName(itemToken.Value<string>("ControlType"));				
					addedControl = AddControl(type, parentControl, position, targetControlId, movePosition);
					AddControlCustomProperties(addedControl, itemToken);
				}
				var dataSourceControlUId = itemToken.Value<string>("DataSourceControlUId");
				var columnUId = itemToken.Value<string>("ColumnUId");
				// A column binding needs both ids. When isControl is false, the control type comes
				// from the data-value-type editor of the column. In both cases the new control
				// gets the column caption, the data source's ID, the column UId, and a client
				// setCaption call.
				if (!string.IsNullOrEmpty(dataSourceControlUId) && !string.IsNullOrEmpty(columnUId)) {
					var dataSource =
						(EntityDataSource) Schema.FindPageControlByUId(new Guid(dataSourceControlUId));
					var column = dataSource.CurrentStructure.Columns.FindByUId(new Guid(columnUId));
					if (!isControl) {
						string controlTypeName = column.DataValueType.Editor.ControlTypeName;
						var innerPageControlType = PageSchemaControlTypeManager.FindInstanceByName(controlTypeName);
						addedControl = AddControl(innerPageControlType, parentControl, position, targetControlId, movePosition);
					}
					// When isControl is true, the binding is applied to the control just created
					// from ControlType.
					addedControl.Caption = column.Caption;
					ReflectionUtilities.SetPropertyValue(addedControl, "DataSource", dataSource.ID);
					ReflectionUtilities.SetPropertyValue(addedControl, "ColumnUId", column.UId);
					// The caption is JavaScript-encoded because it is embedded between single
					// quotes in the script.
					ScriptManager.AddScript("{0}.setCaption('{1}');", addedControl.ClientID,
							HttpUtility.JavaScriptStringEncode((string) addedControl.Caption));
				}
				// One entry is added to the event per array element.
				eventArgs.Items.Add(addedControl);
			}
			OnSchemaChanged(eventArgs);
			SelectItem(string.Empty, addedControl.ID);
		}

		/// <summary>
		/// Инициализирует созданный элемент управления дополнительными свойствами, если элемент управления подходящего и тип.
		/// </summary>
		/// <param name="control">Элемент управления.</param>
		/// <param name="dataObject">Свойства элемента управления.</param>
		private void AddControlCustomProperties(PageControl control, JObject dataObject) {
			// Only a TreeGrid takes an extra setting, DataSourceId, from the dropped item's JSON.
			// A missing or empty value leaves the control unchanged.
			if (control is TreeGrid) {
				string id = dataObject.Value<string>("DataSourceId");
				if (!string.IsNullOrEmpty(id)) {
					var treeGrid = (TreeGrid) control;
					treeGrid.DataSourceId = id;
				}
			}
		}

		/// <summary>
		/// Добавляет дизайн элементу значения свойств по умолчанию
		/// </summary>
		/// <param name="item">Дизайн элемент.</param>
		private void AddDesignItemDefaultProperties(IDesignItem item) {
			// Every LayoutControl except a Button starts at 100 percent width.
			var layoutControl = item as LayoutControl;
			if ((layoutControl != null) && !(layoutControl is Button)) {
				layoutControl.Width = new System.Web.UI.WebControls.Unit(100, System.Web.UI.WebControls.UnitType.Percentage);
			}
		}

		/// <summary>
		/// Обработчик AJAX-события удаления дизайн-элемента.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы удаляемого элемента.</param>
		private void OnControlRemove(object sender, AjaxEventArgs e) {
			// Tries three kinds of targets in order. First, a page parameter whose name equals
			// itemId: its tree row and the parameter are removed with no client script. Second, an
			// item inside an inner-property list, where either parentItemId or parentPropertyId
			// names the owning page control and the other names the list; non-control items stop
			// there after a client response. Everything else goes through RemoveControl and raises
			// an ItemsRemove event.
			var id = e.ExtraParameters["itemId"];
			var parentItemId = e.ExtraParameters["parentItemId"];
			var parentPropertyId = e.ExtraParameters["parentPropertyId"];
			PageControl parentControl = FindPageControl(parentItemId);
			PageControl control;
			// Parameters are matched by name before controls, so a parameter wins when a control
			// has the same id.
			var pageSchemaParameter = Schema.Parameters.FindByName(id);
			if (pageSchemaParameter != null) {
				SchemaDataSource.Remove(pageSchemaParameter.UId);
				Schema.Parameters.RemoveByUId(pageSchemaParameter.UId);
				return;
			}
			if (parentControl != null) {
				// In this path parentItemId resolves to a page control and parentPropertyId names
				// the list-typed inner property inside it.
				IDesignItem inner = parentControl.FindDesignItem(parentPropertyId);
				var innerPropertyCollection = inner as IList;
				if (innerPropertyCollection != null) {
					IDesignItem innerPropertyItem = parentControl.FindDesignItem(id);
					innerPropertyCollection.Remove(innerPropertyItem);
					// A PageControl item is taken out of the list here but falls through to
					// RemoveControl below, so it also leaves Controls, the tree and the Page
					// clone.
					if (!(innerPropertyItem is PageControl)) {
						SchemaDataSource.Remove(innerPropertyItem.UId);
						ScriptManager.AddScript("{0}.onControlRemoveResponse('{1}', '{2}');", ClientID, innerPropertyItem.ID,
								parentControl.ID);
						return;
					}
				}
			} else {
				// In this path the roles are swapped: parentPropertyId is the page control and
				// parentItemId names the list inside it.
				parentControl = FindPageControl(parentPropertyId);
				if (parentControl != null) {
					IDesignItem parent = parentControl.FindDesignItem(parentItemId);
					var parentCondition = parent as IList;
					if (parentCondition != null) {						
						IDesignItem item = parentControl.FindDesignItem(id);
						parentCondition.Remove(item);
						// If the removed item also resolves as a page control, execution falls
						// through to the full removal below.
						control = FindPageControl(id);
						if (control == null) {
							SchemaDataSource.Remove(item.UId);
							ScriptManager.AddScript("{0}.onControlRemoveResponse('{1}', '{2}');", ClientID, item.ID,
								parentControl.ID);
							return;
						}
					}
				}
			}
			// RemoveControl throws NullOrEmptyException when no control has this id.
			control = FindPageControl(id);
			RemoveControl(control);
			var eventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsRemove
			};
			eventArgs.Items.Add(control);
			OnSchemaChanged(eventArgs);
		}

		/// <summary>
		/// Обработчик AJAX-события перемещения дизайн-элемента.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы перемещаемого элемента.</param>
		private void OnControlMove(object sender, AjaxEventArgs e) {
			// The parent id is passed as both the old and the new parent id. The move is driven by
			// targetControlId and movePosition from the client drop. The schema-changed event
			// lists the moved control and its former parent, and the control is reselected
			// afterwards.
			var parentId = e.ExtraParameters["parentId"];
			var itemId = e.ExtraParameters["itemId"];
			var position = int.Parse(e.ExtraParameters["position"]);
			var targetControlId = e.ExtraParameters["targetControlId"];
			var movePosition = e.ExtraParameters["movePosition"];
			PageControl parentControl = FindPageControl(parentId);
			PageControl control = FindPageControl(itemId);
			// The old parent must be read before MoveControl, because that call detaches the
			// control.
			System.Web.UI.Control previousControl = control.Parent;
			MoveControl(parentControl, control, position, parentId, parentId, targetControlId, movePosition);
			var eventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.ItemsMove,
			};
			eventArgs.Items.Add(control);
			eventArgs.Items.Add(previousControl);
			OnSchemaChanged(eventArgs);
			SelectItem(string.Empty, itemId);
		}

		/// <summary>
		/// Метод получает значение свойства-изображения переданного объекта.
		/// </summary>
		/// <param name="value">Объект типа ControlImage или значение изображения.</param>
		private object GetImagePropertyValue(object value) {
			// For a ControlImage whose source is Image, the first posted file (via GetPostedFile)
			// replaces its image and the cache is reset; the same instance is returned. For any
			// other value, the localized "not set" text maps to null, a posted file becomes a new
			// LocalizableImage, and with no usable upload the result is null.
			if (value is ControlImage) {
				if ((Page.Request.Files.Count > 0) && ((value as ControlImage).Source == ControlImageSource.Image)) {
					var image = GetPostedFile();
					if (image != null) {
						var bitmap = NorleliaImage.FromStream(new MemoryStream(StreamUtilities.ReadAllBytes(image.InputStream)));
						(value as ControlImage).Image = new LocalizableImage(bitmap);
						(value as ControlImage).ResetCache();
					}
				}
				return value;
			} else {
				// The comparison is against the current culture's text of the "not set" resource
				// string.
				if (object.Equals(value, new LocalizableString("Norlelia.Common", "LocalizableImage.Strings.NotSet").Value)) {
					return null;					
				}
				if (Page.Request.Files.Count > 0) {
					var image = GetPostedFile();
					if (image != null) {
						var bitmap = NorleliaImage.FromStream(new MemoryStream(StreamUtilities.ReadAllBytes(image.InputStream)));
						value = new LocalizableImage(bitmap);
						return value;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Присваивает новое значение свойству переданного объекта.
		/// </summary>
		/// <param name="targetObject">Объект.</param>
		/// <param name="isPageSchema">Признак того, что свойство принадлежит объекту класса PageSchema</param>
		/// <param name="propertyName">Имя свойства.</param>
		/// <param name="propertyValue">Новое значение свойства.</param>
		private bool ChangeProperty(object targetObject, bool isPageSchema, string propertyName, string propertyValue, 
				BaseDesignModeItemDescriptor propertyDescriptor, out object value) {
			// The string value is deserialized through the property descriptor. The event records
			// the old value, read by reflection before any assignment. A false return means the
			// caller sends no client response; a true return means value has been replaced by its
			// serialized form for the client. On the schema itself, ParentSchemaUId only raises
			// the event, and only Caption, Width, Height and Name lead to a response. On other
			// objects every property except ParentSchemaUId is assigned and localizable values are
			// reinitialized.
			var descriptor = (DesignModePropertyDescriptor)propertyDescriptor;		
			value = DesignModePropertyDescriptorJsonConverter.DeserializeValue(UserConnection, descriptor, targetObject, propertyValue);
			var eventArgs = new SchemaChangedEventArgs {
				Cause = SchemaChangeCause.PropertyChanged,
				ProperyName = propertyName,
				ProperyValue = Convert.ToString(value),
				ProperyOldValue = ReflectionUtilities.GetPropertyValue(targetObject, propertyName)
			};
			eventArgs.Items.Add(targetObject);
			if (isPageSchema) {
				// This path raises the event only: the property is not assigned here and no
				// response is sent.
				if (propertyName.Equals("ParentSchemaUId")) {
					OnSchemaChanged(eventArgs);
					return false;
				}
				//Нужно для корректной работы конструктора представлений при сохранении (несмотря на то, что
				//процесс EventsProcess расположен в дереве после представления, при такой конструкции все равно
				//сначала сохраняется EventsProcess, а затем представление)
				if (propertyName.Equals("Name") && (Schema.EventsProcessSchema != null)
						&& Schema.EventsProcessSchema.Name.Contains(Schema.Name)) {
					// This must run before SetPropertyValue changes Schema.Name, because Replace
					// looks for the old name. Example: schema "OrderPage" with process
					// "OrderPageEventsProcess" renamed to "InvoicePage" gives
					// "InvoicePageEventsProcess".
					Schema.EventsProcessSchema.Name = Schema.EventsProcessSchema.Name.Replace(Schema.Name, value.ToString());
				}
				ReflectionUtilities.SetPropertyValue(targetObject, propertyName, value);
				OnSchemaChanged(eventArgs);
				// Any other schema property stops after the event, without a client response.
				if (!propertyName.Equals("Caption") && !propertyName.Equals("Width") && !propertyName.Equals("Height") &&
						!propertyName.Equals("Name")) {
					return false;
				}
			} else if (!propertyName.Equals("ParentSchemaUId")) {
				if (propertyName.Equals("Image")) {
					// Image values first pass through upload handling. This can turn the value
					// into null.
					value = GetImagePropertyValue(value);
				}
				ReflectionUtilities.SetPropertyValue(targetObject, propertyName, value);
				Schema.InitializeLocalizableValues();
				OnSchemaChanged(eventArgs);
			}
			var locValue = value as LocalizableString;
			// A localizable string with no text in the current culture ends the request without a
			// response.
			if ((locValue != null) && !locValue.HasCultureValue(GeneralResourceStorage.CurrentCulture)) {
				return false;
			}
			// A values provider serializes the value itself and overwrites value through its out
			// argument; the reference it also returns is discarded. Without a provider, the
			// descriptor's type information drives serialization.
			if ((descriptor.ValuesProvider != null) && (value != null)) {
				string reference;
				descriptor.ValuesProvider.SerializeValue(UserConnection, targetObject, descriptor.PropertyInfo.PropertyType,
						value, out value, out reference);
			} else {
				value = DesignModePropertyDescriptorJsonConverter.SerializeValue(descriptor.PropertyType,
						descriptor.ExtendedPropertyType, value);
			}
			return true;
		}

		/// <summary>
		/// Присваивает новое значение AJAX-событию переданного объекта.
		/// </summary>
		/// <param name="targetObject">Объект.</param>
		/// <param name="propertyName">Имя свойства.</param>
		/// <param name="eventProperty">Имя свойства события.
		/// Если <see cref="string.Empty"/>, то считается что меняется само событие.</param>
		/// <param name="propertyValue">Новое значение свойства.</param>
		private bool ChangeAjaxEvent(object targetObject, string propertyName, string eventProperty, string propertyValue, 
				BaseDesignModeItemDescriptor eventDescriptor, out object value) {
			// A non-empty eventProperty changes one property of the ComponentAjaxEvent, for
			// example ShowLoadMask. An empty eventProperty changes the handler itself: it is
			// registered through ProcessSchemaManager.AddEventHandler on the schema's embedded
			// events process, the IsProcessEventHandler flag is updated, and an EventChanged
			// schema event is raised. The method returns true on every path that completes, with
			// value JSON-serialized, e.g. "Foo" becomes "\"Foo\"".
			var control = (PageControl)targetObject;
			var descriptor = eventDescriptor as DesignModeEventDescriptor;
			value = DesignModeEventDescriptorJsonConverter.DeserializeValue(descriptor, targetObject, propertyValue);
			ComponentAjaxEvents componentEvents = (ComponentAjaxEvents)ReflectionUtilities.GetPropertyValue(targetObject, "AjaxEvents");
			ComponentAjaxEvent componentEvent = (ComponentAjaxEvent)ReflectionUtilities.GetPropertyValue(componentEvents, propertyName);
			// A null value is normalized to an empty string so the later casts and ToString calls
			// have text to work on.
			if (value == null) {
				value = string.Empty;
			}
			// The events process is created lazily, only once a non-empty handler arrives. It is
			// named after the schema, e.g. "OrderPage" gives "OrderPageEventsProcess"; the rename
			// step in ChangeProperty relies on this naming.
			if (!string.IsNullOrEmpty(value as string) && (Schema.EventsProcessSchema == null)) {
				Schema.EventsProcessSchema = (EmbeddedProcessSchema) UserConnection.ProcessSchemaManager.CreateDefEventHandlerSchema(Schema, new DesignModeEventDescriptor());
				Schema.EventsProcessSchema.Name = Schema.Name + "EventsProcess";
			}
			if (!eventProperty.Equals(string.Empty)) {
				// Если меняем свойство AjaxEvent
				if (eventProperty == "ShowLoadMask") {
					// bool.Parse accepts "true" or "false" in any letter case and throws
					// FormatException for other text.
					value = bool.Parse(value.ToString());
				}
				ReflectionUtilities.SetPropertyValue(componentEvent, eventProperty, value);
			} else {
				// Иначе меняем само AjaxEvent
				ProcessSchemaManager processSchemaManager = UserConnection.ProcessSchemaManager;
				// For inherited controls AddEventHandler is always called, with a third argument
				// true when the event is already a process handler. For non-inherited controls it
				// is called only when the event is not yet a handler.
				if (control.IsInherited) {
					if (componentEvent.IsProcessEventHandler) {
						processSchemaManager.AddEventHandler(Schema.EventsProcessSchema, (string) value, true);
					} else {
						processSchemaManager.AddEventHandler(Schema.EventsProcessSchema, (string) value);
					}
				} else {
					// Едиснтвенный способ определить, является ли процесс - обработчиком события - это проверить, есть ли его
					// имя в значении события. Но в случае, когда нужно отменить операцию (присваивание события value = null или string.Empty)
					// он должен удалиться из обработчиков событий.
					if (!componentEvent.IsProcessEventHandler) {
						processSchemaManager.AddEventHandler(Schema.EventsProcessSchema, (string) value);
					}
				}
				// The flag becomes true exactly when the new value is non-empty, so clearing the
				// value also clears the flag.
				componentEvent.IsProcessEventHandler = !string.IsNullOrEmpty(value as string);
				var eventArgs = new SchemaChangedEventArgs {
					Cause = SchemaChangeCause.EventChanged,
					ProperyName = propertyName,
					ProperyValue = componentEvent.IsProcessEventHandler.ToString()
				};
				eventArgs.Items.Add(componentEvent);
				OnSchemaChanged(eventArgs);				
			}
			value = Json.Serialize(value);
			return true;
		}

		/// <summary>
		/// Обработчик AJAX-события изменения свойства дизайнируемого элемента.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		private void OnPropertyChanged(object sender, AjaxEventArgs e) {
			// itemId goes through TryParse, so a non-GUID id becomes Guid.Empty. The target is
			// resolved in order: the schema when the id equals Schema.UId, then a design item
			// under the top-level control, then a page parameter. A name not found among the
			// descriptor's properties is treated as an event name. After a successful change, the
			// client receives the item id, the property name and the encoded value.
			var itemId = e.ExtraParameters["itemId"];
			var propertyName = e.ExtraParameters["propertyName"];
			var propertyValue = e.ExtraParameters["propertyValue"];
			Guid schemaUId;
			Guid.TryParse(itemId, out schemaUId);
			var isPageSchema = schemaUId.Equals(Schema.UId);
			object targetObject = isPageSchema ? Schema : Schema.TopLevelControl.FindDesignItemByUId(schemaUId);
			if (targetObject == null) {
				targetObject = Schema.Parameters.FindByUId(schemaUId);
			}
			object value;
			var classDescriptor = GetClassDescriptor(targetObject.GetType(), targetObject as IMetaItem);
			BaseDesignModeItemDescriptor propertyDescriptor = classDescriptor.Properties.FindByName(propertyName);
			if (propertyDescriptor == null) {
				// The name is split at underscores: "Click_ShowLoadMask" gives event Click and
				// property ShowLoadMask, and "Click" alone targets the event itself. A name with
				// three or more parts, such as "A_B_C", yields an empty eventProperty because only
				// exactly two parts are accepted.
				var propertyParams = propertyName.Split('_');
				var eventName = propertyParams[0];
				var eventProperty = propertyParams.Length == 2 ? propertyParams[1] : string.Empty;
				propertyDescriptor = GetClassDescriptor(targetObject.GetType(), targetObject as IMetaItem).Events.FindByName(eventName);
				if (!ChangeAjaxEvent(targetObject, eventName, eventProperty, propertyValue, propertyDescriptor, out value)) {
					return;
				}
			} else if (!ChangeProperty(targetObject, isPageSchema, propertyName, propertyValue, propertyDescriptor, out value)) {
				return;
			}
			var type = propertyDescriptor is BaseDesignModePropertyDescriptor 
					? ((BaseDesignModePropertyDescriptor) propertyDescriptor).PropertyInfo.PropertyType.BaseType
					: null;
			// The BaseType of an enum type is System.Enum, so enum values are sent quoted, e.g.
			// Left becomes 'Left'.
			if (type != null && type.FullName != null && type.FullName.Equals("System.Enum")) {
				value = string.Format("'{0}'", value);
			}
			ScriptManager.AddScript("{0}.onPropertyChangedResponse('{1}', '{2}', '{3}');", ClientID,
					isPageSchema ? Schema.TopLevelControl.UId.ToString() : itemId, propertyName, 
					HttpUtility.JavaScriptStringEncode(value == null ? string.Empty : value.ToString()));
		}

		/// <summary>
		/// Fills the ExtraParameters of selected values providers with context before serializing
		/// the descriptor. Control pickers get the schema UId and the referenced control type name.
		/// Column-name providers get the schema and control UIds. Image providers get the schema
		/// UId (the parent's when extending), control UId, property name and current resource name.
		/// Schema pickers get the package UId. Each ContainsKey/Add/else-assign pair leaves the key
		/// set to the current value whether or not it existed. The descriptor objects are changed
		/// in place.
		/// </summary>
		private string GetSerializedDescriptor(
				object selectedControl, Type selectedControlType, DesignModeClassDescriptor descriptor) {
			foreach (DesignModePropertyDescriptor property in descriptor.Properties) {
				var extraParameters = property.ValuesProvider != null ? property.ValuesProvider.ExtraParameters : null;
				if (property.ValuesProvider is PageSchemaControlProvider) {
					if (!extraParameters.ContainsKey("SchemaId")) {
						extraParameters.Add("SchemaId", Schema.UId.ToString());
					} else {
						extraParameters["SchemaId"] = Schema.UId.ToString();
					}
					// The property is looked up by name on the selected item's CLR type, so the
					// IDReferencePropertyAttribute must be declared on that public property.
					var pr = selectedControlType.GetProperty(property.Name);
					var attrib = Attribute.GetCustomAttribute(pr, typeof(IDReferencePropertyAttribute)) as IDReferencePropertyAttribute;
					if (attrib != null) {
						if (!extraParameters.ContainsKey("TypeName")) {
							extraParameters.Add("TypeName", attrib.ReferencedControlType.Name);
						} else {
							extraParameters["TypeName"] = attrib.ReferencedControlType.Name;
						}
					}
				} else if (property.ValuesProvider is DataSourceStructureColumnNamesProvider) {
					if (!extraParameters.ContainsKey("SchemaId")) {
						extraParameters.Add("SchemaId", Schema.UId.ToString());
					} else {
						extraParameters["SchemaId"] = Schema.UId.ToString();
					}
					if (!extraParameters.ContainsKey("ControlUId")) {
						// These branches cast the selected item to PageControl to read its UId.
						extraParameters.Add("ControlUId", ((PageControl) selectedControl).UId.ToString());
					} else {
						extraParameters["ControlUId"] = ((PageControl)selectedControl).UId.ToString();
					}
				} else if (property.ValuesProvider is ControlImageProvider) {
					// A schema that extends its parent passes the parent's UId, so image resources
					// are addressed against the parent schema.
					var curSchemaUId = Schema.ExtendParent ? Schema.ParentSchema.UId : Schema.UId;
					if (!extraParameters.ContainsKey("CurSchemaUId")) {
						extraParameters.Add("CurSchemaUId", curSchemaUId.ToString());
					} else {
						extraParameters["CurSchemaUId"] = curSchemaUId.ToString();
					}
					if (!extraParameters.ContainsKey("ControlUId")) {
						extraParameters.Add("ControlUId", ((PageControl)selectedControl).UId.ToString());
					} else {
						extraParameters["ControlUId"] = ((PageControl) selectedControl).UId.ToString();
					}
					if (!extraParameters.ContainsKey("PropertyName")) {
						extraParameters.Add("PropertyName", property.Name);
					} else {
						extraParameters["PropertyName"] = property.Name;
					}
					string resourceName = ((ControlImage) ((PageControl) selectedControl).GetPropertyValue("Image")).ResourceName;
					if (!extraParameters.ContainsKey("ResourceName")) {
						extraParameters.Add("ResourceName", resourceName);
					} else {
						extraParameters["ResourceName"] = resourceName;
					}
				} else if (property.ValuesProvider is PageSchemaManagerExceptedUIdValuesProvider) {
					extraParameters["PackageUId"] = Schema.PackageUId.ToString();
				}
			}
			return Json.Serialize(descriptor,
				new DesignModeClassDescriptorJsonConverter(UserConnection)
			);
		}

		/// <summary>
		/// Обработчик AJAX-события изменения выбранного элемента страницы.
		/// </summary>
		/// <param name="sender">Источник события.</param>
		/// <param name="e">Аргументы события.</param>
		private void OnSelectionChanged(object sender, AjaxEventArgs e) {
			// usageType "availiable", compared in lower case, selects Designer usage; any other
			// text selects All. The top-level control id selects the schema itself.
			// "PageSchemaParameters" clears the property grid and returns. Otherwise a parameter
			// with that name is tried, then a design item; an unknown id returns silently. The
			// response carries the item UId, id, type name and an optional serialized descriptor,
			// after which property values are loaded and SelectionChanged is raised.
			var selectedItemId = e.ExtraParameters["selectedItemId"];
			var usageType= e.ExtraParameters["usageType"];
			Norlelia.Core.DesignModeUsageType usage = (usageType.ToLower() == "availiable") ? Norlelia.Core.DesignModeUsageType.Designer : Norlelia.Core.DesignModeUsageType.All;
			string selectedItemUId;
			Type itemType;
			object selectedItem;
			if (selectedItemId.Equals(Schema.TopLevelControl.ID)) {
				itemType = Schema.GetType();
				selectedItemUId = Schema.TopLevelControl.UId.ToString();
				selectedItem = Schema;
			} else if (selectedItemId.Equals("PageSchemaParameters")) {
				PropertyDataSource.Clear();
				return;
			} else {
				selectedItem = Schema.Parameters.FindByName(selectedItemId);
				if (selectedItem != null) {
					itemType = selectedItem.GetType();
					selectedItemUId = ((PageSchemaParameter)selectedItem).UId.ToString();
				} else {
					selectedItem = Schema.TopLevelControl.FindDesignItem(selectedItemId);
					if (selectedItem == null) {
						return;
					}
					itemType = selectedItem.GetType();
					selectedItemUId = ((IDesignItem) selectedItem).UId.ToString();
				}
			}
			var descriptor = GetClassDescriptor(itemType, usage, selectedItem as IMetaItem);
			// Parsed with bool.Parse, so the client must send "true" or "false". Parameters
			// override this to true.
			var requireTypeDescriptor = bool.Parse(e.ExtraParameters["requireTypeDescriptor"]);
			var parameter = selectedItem as PageSchemaParameter;
			if (parameter != null) {
				requireTypeDescriptor = true;
				string xtype = "textedit";
				foreach (DesignModePropertyDescriptor propertyDescriptor in descriptor.Properties) {
					// The DefaultValue editor string gets semicolon-separated settings appended.
					// Example: a boolean parameter whose editor has an empty ControlXType and no
					// default configuration gets ";captionPosition='left';xtype=textedit" added to
					// its existing Editor text. Each DefConfiguration entry adds ";key=value"
					// before that.
					if (propertyDescriptor.Name == "DefaultValue") {
						if (!parameter.DataValueType.Editor.ControlXType.Equals(string.Empty)) {
							xtype = parameter.DataValueType.Editor.ControlXType;
						}
						if (parameter.DataValueType.Editor.DefConfiguration != null) {
							foreach (var key in parameter.DataValueType.Editor.DefConfiguration.Keys) {
								propertyDescriptor.Editor +=
									";" + key + "=" + parameter.DataValueType.Editor.DefConfiguration[key];
							}
						}
						if (parameter.DataValueType is BooleanDataValueType) {
							propertyDescriptor.Editor += ";captionPosition='left'";
						}
						propertyDescriptor.Editor += ";xtype=" + xtype;
					}
					// An inherited parameter is fully read-only unless AllowEditInherited is set.
					// When it is set, only DefaultValue stays editable, plus IsRequired while it
					// is still false, so an inherited parameter can be made required but not made
					// optional again.
					if (parameter.IsInherited) {
						if (!propertyDescriptor.AllowEditInherited) {
							propertyDescriptor.IsReadOnly = true;
						} else {
							propertyDescriptor.IsReadOnly = propertyDescriptor.Name != "DefaultValue";
							if (propertyDescriptor.Name == "IsRequired" && !parameter.IsRequired) {
								propertyDescriptor.IsReadOnly = false;
							}
						}
					}
				}
			}
			// Schema-picker providers get the schema's package UId on every selection, whether or
			// not a serialized descriptor is requested.
			foreach (DesignModePropertyDescriptor p in descriptor.Properties) {
				if (p.ValuesProvider != null &&
					(p.ValuesProvider is EntitySchemaManagerUIdValuesProvider ||
						p.ValuesProvider is DesignModeManagerExceptedUIdValuesProvider)) {
					IDictionary<string, string> extraParameters = p.ValuesProvider.ExtraParameters;
					extraParameters["PackageUId"] = Schema.PackageUId.ToString();
				}
			}
			string serializedDescriptor =
				requireTypeDescriptor ? GetSerializedDescriptor(selectedItem, itemType, descriptor) : Json.Serialize(null);
			// The last argument is inserted unquoted because it is already JSON.
			ScriptManager.AddScript("{0}.onSelectionChangedResponse('{1}', '{2}', '{3}', {4});", ClientID, selectedItemUId,
				selectedItemId, descriptor.ClassType.Name, serializedDescriptor);
			LoadPropertyValues(selectedItem, descriptor);
			OnSelectionChanged(new SelectionChangedEventArgs {
				SelectedItem = selectedItem
			});
		}

		/// <summary>
		/// Вычисляет значения целевого элемента управления и положения вставляемого элемента на основании контрола,
		/// над которым осуществлена операция вставки.
		/// </summary>
		/// <param name="parentControl">Элемент, в который осуществляется вставка.</param>
		/// <param name="control">Элемент, над которым осуществлена вставка.</param>
		/// <param name="targetControl">Целевой элемент управления, относительно которого будет происходить сдвиг.</param>
		/// <param name="rowMovePosition">Положение вставляемого элемента относительно целевого.</param>
		private void SpecifyInsertRawParameters(PageControl parentControl, PageControl control, out PageControl targetControl, out ItemMovePosition rowMovePosition) {
			// Finds the tree anchor for a control that is already placed in parent.Controls. If it
			// is the last child, the anchor is the parent with Append; otherwise it is the next
			// sibling with Above. Example: children [A,B,C]; for B the result is C, Above; for C
			// it is the parent, Append.
			int index = parentControl.Controls.IndexOf(control);
			if( index == parentControl.Controls.Count - 1) {
				targetControl = parentControl;
				rowMovePosition = ItemMovePosition.Append;
			} else {
				rowMovePosition = ItemMovePosition.Above;
				int targetControlIndex = index + 1;
				targetControl = (PageControl) parentControl.Controls[targetControlIndex];
			}
		}

		/// <summary>
		/// "Below" moves one step past currentIndex when currentIndex is less than count, "Append"
		/// jumps to count, and any other text leaves the index as is. Example with count 4 and
		/// index 2: Below gives 3, Append gives 4, Above gives 2. Index -1 with Below gives 0.
		/// </summary>
		private int GetItemInsertPosition(int count, int currentIndex, string movePosition) {
			int controlInsertIndex = currentIndex;
			if (movePosition == "Below" && controlInsertIndex < count) {
				controlInsertIndex = currentIndex + 1;
			} else if (movePosition == "Append") {
				controlInsertIndex = count;
			}
			return controlInsertIndex;
		}

		/// <summary>
		/// Определяет количество не визуальных элементов до элемента <paramref name="controlInTree"/> 
		/// </summary>
		/// <param name="controlInTree">Элемент в дереве объектов <see cref="Page"/>.</param>
		/// <returns>Количество не визуальных элементов до элемента controlInTree.</returns>
		private int GetSkipNonVisualControlsCount(System.Web.UI.Control controlInTree, IList items) {
			// Counts the siblings in front of controlInTree, in its parent's Controls, that the
			// client does not list: those whose IsVisibleControl is false and, when items is null,
			// those that are inner-property items of the parent. If items contains controlInTree,
			// the count is 0. Example: siblings [hidden data source, Button, Edit] and
			// controlInTree Edit give 1, so a server position of 2 becomes client position 1. A
			// null control gives 0.
			int skipControlsCount = 0;
			if (controlInTree == null) {
				return 0;
			}
			// Siblings are compared by ID, and the loop stops at the control itself, so only
			// earlier siblings are counted.
			foreach (System.Web.UI.Control ctrlTree in controlInTree.Parent.Controls) {
				if (ctrlTree.ID.Equals(controlInTree.ID)) {
					break;
				}
				IDesignItem inner = ((PageControl)controlInTree.Parent).FindInnerPropertyItem(ctrlTree.ID);
				bool parentEqualsPosition = false;
				if (items != null) {
					foreach (IDesignItem property in items) {
						if (property.ID.Equals(controlInTree.ID)) {
							parentEqualsPosition = true;
							break;
						}
					}
				}
				if (parentEqualsPosition) {
					return 0;
				}
				var pageControl = (IPageSchemaControlInstance) ctrlTree;
				if (!pageControl.IsVisibleControl || (items == null && inner != null)) {
					skipControlsCount++;
				}
			}
			return skipControlsCount;
		}

		/// <summary>
		/// Осуществляет перемещение элемента управления.
		/// </summary>
		/// <param name="controlLayout">Элемент управления.</param>
		/// <param name="control">Элемент управления, который необходимо переместить.</param>
		/// <param name="position">Новая позиция элемента.</param>
		/// <param name="targetControl">Элемент в который осуществляется перемещение.</param>
		/// <param name="rowMovePosition">Позиция перемещения контрола с учет типа элемента.</param>
		/// <param name="controlParentId">Идентификатор элемента.</param>
		/// <param name="targetParentId">Идентификатор целевого элемента.</param>
		/// <param name="targetControlId">Идентификатор целевого элемнета, относительно которого будет осуществлено перемещение.</param>
		/// <param name="movePosition">Позиция перемещения (Above, Below или Append).</param>
		private void MoveControl(PageControl controlLayout, PageControl control, int position, PageControl targetControl, 
			ItemMovePosition rowMovePosition, string controlParentId, string targetParentId, string targetControlId, string movePosition) {
			// Applies a move to every server structure. It detaches the control from its old
			// Container.Items, from its old inner-property list when one is found, and from
			// Controls. It then computes the new index from targetControlId and movePosition
			// (client drops) or from position and rowMovePosition (tree moves, which pass empty
			// ids), and reinserts into the list, Items and Controls of controlLayout. Finally it
			// mirrors the move on the Page clone tree and sends onControlMoveResponse.
			var isFullDesignerMode = false;
			// An empty targetControlId marks a tree-driven move. Placement then follows position,
			// and the response reports responseTargetControlId and rowMovePosition instead of the
			// client's values.
			var isEmptyParentTargetControl = targetControlId.Equals(string.Empty);
			var parentAsContainer = control.Parent as Container;
			var parentControlLayout = control.Parent as PageControl;
			var parentTargetControl = targetControl == null ? null : targetControl.Parent as PageControl;
			var controlAsComponent = control as Component;
			string responseTargetControlId = string.Empty;
			// The control is removed from the old container's Items before any index is computed,
			// so later Items indexes do not count it.
			if (parentAsContainer != null && controlAsComponent != null) {
				parentAsContainer.Items.Remove(controlAsComponent);
			}
			IList parentContainer = null;
			if (parentControlLayout != null) {
				// When the old parent has the single-inner-property shape, the control sits in
				// that inner property's list, so controlParentId is replaced by the list's UId.
				bool whilTargetControlHasOnesInnerProperty = CheckForOnesInnerProperty(control.Parent as IDesignItem);
				if (whilTargetControlHasOnesInnerProperty) {
					DesignModeClassDescriptor descriptor
						= GetClassDescriptor(control.Parent.GetType(), control.Parent as IMetaItem);
					DesignModePropertyDescriptor innerPropertyDescriptor = descriptor.InnerProperties[0];
					IDesignItem parent = GetInnerPropertyRef(innerPropertyDescriptor, control.Parent as IDesignItem);
					controlParentId = parent.UId.ToString();
				}
				Guid controlGuid;
				if (Guid.TryParse(controlParentId, out controlGuid)) {
					// Design items may be registered under the plain "N" form of their GUID or
					// under the "c"+N form given by CreateControl and InitializeInnerProperties,
					// so both forms are tried.
					IDesignItem parentDesignItem
						= parentControlLayout.FindDesignItem(controlGuid.ToString("N")) ?? parentControlLayout.FindDesignItem("c" + new Guid(controlParentId).ToString("N"));
					IDesignItem parentItem = parentDesignItem;
					parentContainer = parentItem as IList;
					if (parentContainer != null) {
						IDesignItem item = parentControlLayout.FindDesignItem(control.ID);
						parentContainer.Remove(item);
						// This flag records that the control came out of an inner-property list.
						// Only then is it put back into a list below.
						isFullDesignerMode = true;
					}
				}
			}
			if (parentTargetControl != null) {
				bool whiletargetControlHasOnesInnerProperty = CheckForOnesInnerProperty(targetControl.Parent as IDesignItem);
				// For Above or Below beside a target whose parent has the single shape, the
				// destination list is that parent's inner property. For Append into a target that
				// itself has the single shape, the destination list is the target's own inner
				// property.
				if (whiletargetControlHasOnesInnerProperty && rowMovePosition != ItemMovePosition.Append) {
					DesignModeClassDescriptor descriptor
						= GetClassDescriptor(targetControl.Parent.GetType(), targetControl.Parent as IMetaItem);
					DesignModePropertyDescriptor innerPropertyDescriptor = descriptor.InnerProperties[0];
					IDesignItem designItem = GetInnerPropertyRef(innerPropertyDescriptor, targetControl.Parent as IDesignItem);
					targetParentId = designItem.UId.ToString();
				} else if (rowMovePosition == ItemMovePosition.Append) {
					whiletargetControlHasOnesInnerProperty = CheckForOnesInnerProperty(targetControl);
					var descriptor = GetClassDescriptor(targetControl.GetType(), targetControl);
					if (whiletargetControlHasOnesInnerProperty && descriptor != null && descriptor.InnerProperties.Count > 0) {
						DesignModePropertyDescriptor innerPropertyDescriptor = descriptor.InnerProperties[0];
						IDesignItem designItem = GetInnerPropertyRef(innerPropertyDescriptor, targetControl);
						targetParentId = designItem.UId.ToString();
					}
				}
				Guid targetControlGuid;
				if (Guid.TryParse(targetParentId, out targetControlGuid)) {
					// The destination list is searched under both id forms, first inside the
					// target and then inside the target's parent.
					IDesignItem targetParentDesignItem = targetControl.FindDesignItem(targetControlGuid.ToString("N"))
							?? targetControl.FindDesignItem("c" + new Guid(targetParentId).ToString("N"))
							?? parentTargetControl.FindDesignItem(targetControlGuid.ToString("N"))
							?? parentTargetControl.FindDesignItem("c" + new Guid(targetParentId).ToString("N"));
					IDesignItem targetParentItem = targetParentDesignItem;
					parentContainer = targetParentItem as IList;
					if (targetParentItem != null) {
						// The response anchor becomes the list's own ID only for an Append into a
						// target without the single shape, after the control left a list.
						if (isFullDesignerMode && rowMovePosition == ItemMovePosition.Append && !whiletargetControlHasOnesInnerProperty) {
							responseTargetControlId = targetParentItem.ID;
						}
					}
				}
			}
			//Смещение элемента в родителе (ControlLayout и его производных, устанавливаемый на форму на режиме "Full-designer mode")
			if (control.Parent != null) {
				control.Parent.Controls.Remove(control);
			}
			// The index is -1 when targetControlId is empty or not found in controlLayout. With a
			// target id, movePosition adjusts it: Controls [A,B,C], target B, Below gives 2.
			int targetControlIndex = controlLayout.Controls.IndexOf(controlLayout.FindPageControl(targetControlId, false));
			if (!isEmptyParentTargetControl) {
				targetControlIndex = GetItemInsertPosition(controlLayout.Controls.Count, targetControlIndex, movePosition);
			}
			// The Items branch applies only when the new layout is a container and the control is
			// a Component; other moves only touch Controls and the list.
			bool isParentContainer = controlLayout.IsContainer && controlAsComponent != null;
			if (isParentContainer) {
				var controlLayoutAsContainer = controlLayout as Container;
				if (parentContainer != null) {
					if (isFullDesignerMode) {
						if (position > controlLayout.Controls.Count - 1) {
							parentContainer.Add(control);
						} else if (position > parentContainer.Count - 1 && isEmptyParentTargetControl != false) {
							int targetControlInsertIndex = parentContainer.IndexOf(targetControl);
							targetControlInsertIndex = GetItemInsertPosition(parentContainer.Count, targetControlInsertIndex, rowMovePosition.ToString());
							parentContainer.Insert(targetControlInsertIndex, control);
						} else {
							parentContainer.Insert(position, control);
						}
					}
				}
				// A tree-driven move uses the raw position for Controls; a client drop uses the
				// index computed from the target.
				var containerTargetControlIndex = isEmptyParentTargetControl ? position : targetControlIndex;
				if (isEmptyParentTargetControl && position > controlLayoutAsContainer.Items.Count) {
					controlLayoutAsContainer.Items.Add(controlAsComponent);
				} else {
					// Items and Controls can order children differently, so the target is looked
					// up separately in Items, first by targetControlId and then by
					// targetControl.ID. -1 means it is not there and the raw position is used.
					int litTargetControlIndex = controlLayoutAsContainer.Items.IndexOf(controlLayout.FindPageControl(targetControlId, false) as Component);
					if (litTargetControlIndex == -1 && targetControl != null) {
						litTargetControlIndex = controlLayoutAsContainer.Items.IndexOf(controlLayout.FindPageControl(targetControl.ID, false) as Component);
					}
					if (litTargetControlIndex != -1) {
						litTargetControlIndex = GetItemInsertPosition(controlLayoutAsContainer.Items.Count, litTargetControlIndex, movePosition);
					}
					if (litTargetControlIndex == -1) {
						if (position > controlLayoutAsContainer.Items.Count) {
							controlLayoutAsContainer.Items.Add(controlAsComponent);
						} else {
							controlLayoutAsContainer.Items.Insert(position, controlAsComponent);
						}
					} else {
						controlLayoutAsContainer.Items.Insert(litTargetControlIndex, controlAsComponent);
					}
				}
				controlLayoutAsContainer.Controls.Remove(controlAsComponent);
				// A position past the last Controls index appends at the end.
				if (position > controlLayoutAsContainer.Controls.Count - 1) {
					controlLayoutAsContainer.Controls.Add(controlAsComponent);
				} else {
					controlLayoutAsContainer.Controls.AddAt(containerTargetControlIndex, controlAsComponent);
				}
			} else {
				if (parentContainer != null) {
					if (isFullDesignerMode) {
						if (position > controlLayout.Controls.Count - 1) {
							parentContainer.Add(control);
						} else if (position > parentContainer.Count - 1 && isEmptyParentTargetControl != false) {
							int targetControlInsertIndex = parentContainer.IndexOf(targetControl);
							targetControlInsertIndex = GetItemInsertPosition(parentContainer.Count, targetControlInsertIndex, rowMovePosition.ToString());
							parentContainer.Insert(isEmptyParentTargetControl ? targetControlInsertIndex : targetControlIndex, control);
						} else {
							parentContainer.Insert(isEmptyParentTargetControl ? position : targetControlIndex, control);
						}
					}
				}
				if (position > controlLayout.Controls.Count - 1) {
					controlLayout.Controls.Add(control);
				} else {
					controlLayout.Controls.AddAt(isEmptyParentTargetControl ? position : targetControlIndex, control);
				}
			}
			// Tree moves from the public overload with a null target take their response anchor
			// from where the control landed.
			if (targetControl == null) {
				SpecifyInsertRawParameters(controlLayout, control, out targetControl, out rowMovePosition);
			}
			if (string.IsNullOrEmpty(responseTargetControlId)) {
				responseTargetControlId = targetControl.ID;
			}
			System.Web.UI.Control clientTemplateTargetControl = null;
			// The same move is repeated on the Page control tree, found by the layout's and
			// control's IDs. The insert index falls back to position when no target index was
			// found.
			if (Page != null) {
				System.Web.UI.Control clientTemplateRootControlLayout = Page.FindControl(controlLayout.ID);
				clientTemplateTargetControl = Page.FindControl(control.ID);
				if (clientTemplateTargetControl.Parent != null) {
					clientTemplateTargetControl.Parent.Controls.Remove(clientTemplateTargetControl);
				}
				clientTemplateRootControlLayout.Controls.AddAt(targetControlIndex == -1 ? position : targetControlIndex, clientTemplateTargetControl);				
			}
			// Only tree-driven moves convert the position to the client's numbering. Example:
			// position 3 with one hidden sibling in front gives 2.
			if (isEmptyParentTargetControl) {
				int skipControlsCount = GetSkipNonVisualControlsCount(clientTemplateTargetControl, parentContainer);
				position -= skipControlsCount;
			}
			ScriptManager.AddScript("{0}.onControlMoveResponse('{1}', '{2}', {3}, '{4}', '{5}');", ClientID,
				controlLayout.ID,
				control.ID,
				position,
				isEmptyParentTargetControl ? responseTargetControlId : targetControlId,
				isEmptyParentTargetControl ? rowMovePosition.ToString() : movePosition
			);
		}

		/// <summary>
		/// Рекурсивно инициализирует схему данных для панели дизайна с учетом видимости элементов.
		/// </summary>
		/// <param name="parent">Элемент управления, относительно которого выполняется рекурсивная процедура обхода наследников.</param>
		private void InitializeSchemaDataSource(PageControl parent) {
			// Builds tree rows for the children of parent, depth first. A child's descendants are
			// added before the child's own row. A child that is an inner-property item of parent
			// gets no PageControl row here; its row comes from AddControlInnerPropertyItemRows,
			// and only its inner properties are added at this point. Every child is flagged as
			// being in design mode.
			foreach (PageControl pageControl in parent.Controls) {
				pageControl.IsDesignMode = true;
				IDesignItem innerProperty = parent.FindInnerPropertyItem(pageControl.ID);
				if (innerProperty != null) {
					AddControlInnerPropertiesRows(pageControl);
				} else {
					InitializeSchemaDataSource(pageControl);
					Entity schemaDataSourceRow = CreateSchemaDataSourceRow(pageControl, parent, PageSchemaDesignerNodeType.PageControl, CheckForOnesInnerProperty(pageControl));
					SchemaDataSource.Add(schemaDataSourceRow);
					AddControlInnerPropertiesRows(pageControl);
				}
			}
		}

		/// <summary>
		/// Рекурсивно добавляет строки описания внутренних свойств, включая строки свойств элементов внутренних свойств.
		/// </summary>
		/// <param name="parent">Рекурсивное дочерное или дочернее для дочернего свойство дизайнируемого элемента.</param>
		private void AddControlInnerPropertiesRows(IDesignItem parent) {
			// For each inner property of parent, builds an InnerProperty row whose ParentControlId
			// is parent's ID and whose caption and name come from the property descriptor. In the
			// single-inner-property shape that row is not added, and the list's items hang
			// directly under parent instead. Otherwise the row gets PageDesignerType from an
			// attribute on the value's type, or else on the declaring property. A
			// DataSourceStructure property gets no row of its own. Nested inner properties and
			// collection items follow recursively.
			var descriptor = GetClassDescriptor(parent.GetType(), parent as IMetaItem);
			bool isOneInnerProperty = CheckForOnesInnerProperty(parent);
			foreach (DesignModePropertyDescriptor innerPropertyDescriptor in descriptor.InnerProperties) {
				var ip = GetInnerPropertyRef(innerPropertyDescriptor, parent);
				// A getter that returns null or a non-IDesignItem value stops the build with
				// UnsupportedTypeException.
				if (ip == null) {
					throw new UnsupportedTypeException("IDesignItem");
				}
				Entity row = CreateSchemaDataSourceRow(ip, parent, PageSchemaDesignerNodeType.InnerProperty, isOneInnerProperty);
				row.SetColumnValue("ParentControlId", parent.ID);
				row.SetColumnValue("Caption", innerPropertyDescriptor.Caption);
				row.SetColumnValue("Name", innerPropertyDescriptor.Name);
				if (!isOneInnerProperty) {
					var propertyType = ip.GetType();
					var attribs = propertyType.GetCustomAttributes(typeof(PageDesignerAttribute), true);				
					if (attribs.Length > 0) {
						var attrib = (PageDesignerAttribute) attribs[0];
						row.SetColumnValue("PageDesignerType", attrib.DesignerType.AssemblyQualifiedName);
					} else if (innerPropertyDescriptor.Name != null) {
						var containingType = parent.GetType();
						PropertyInfo propertyInfo = containingType.GetProperty(innerPropertyDescriptor.Name);
						if (propertyInfo != null) {
							attribs = propertyInfo.GetCustomAttributes(typeof(PageDesignerAttribute), true);				
							if (attribs.Length > 0) {
								var attrib = (PageDesignerAttribute) attribs[0];
								row.SetColumnValue("PageDesignerType", attrib.DesignerType.AssemblyQualifiedName);
							}
						}
					}
					// A DataSourceStructure has no row of its own; AddInnerPropertyChildProperties
					// parents its children to the control instead.
					if (!(ip is DataSourceStructure)) {
						SchemaDataSource.Add(row);
					}
				}
				AddInnerPropertyChildProperties(parent, ip, innerPropertyDescriptor, isOneInnerProperty);
				var innerPropertyItems = ip as IEnumerable;
				if (innerPropertyItems != null) {
					AddControlInnerPropertyItemRows(parent, ip, innerPropertyItems, isOneInnerProperty);
				}
			}
		}

		/// <summary>
		/// Рекурсивно добавляет строки описания внутренних свойств внутренних свойств, включая строки свойств элементов внутренних свойств.
		/// </summary>
		/// <param name="parentControl">Дизайнируемый элемент, владеющий свойствами.</param>
		private void AddInnerPropertyChildProperties(IDesignItem parentControl, IDesignItem parentPropertyRef,
				DesignModePropertyDescriptor parentPropertyDescriptor, bool isOneInnerProperty) {
			// Recurses through the type descriptor of the parent property, not the instance's
			// descriptor. Unlike AddControlInnerPropertiesRows, every nested property gets a row.
			// At every depth ParentControlId stays the owning control's ID, and isOneInnerProperty
			// is passed down unchanged from the top level.
			foreach (DesignModePropertyDescriptor innerPropertyDescriptor in parentPropertyDescriptor.ClassDescriptor.InnerProperties) {
				var ip = GetInnerPropertyRef(innerPropertyDescriptor, parentPropertyRef);
				if (ip == null) {
					throw new UnsupportedTypeException("IDesignItem");
				}
				Entity row = CreateSchemaDataSourceRow(ip, parentPropertyRef is DataSourceStructure
						? parentControl : parentPropertyRef, PageSchemaDesignerNodeType.InnerProperty, isOneInnerProperty);
				row.SetColumnValue("ParentControlId", parentControl.ID);
				row.SetColumnValue("Caption", innerPropertyDescriptor.Caption);
				var propertyType = ip.GetType();
				var attribs = propertyType.GetCustomAttributes(typeof(PageDesignerAttribute), true);
				if (attribs.Length > 0) {
					var attrib = (PageDesignerAttribute) attribs[0];
					row.SetColumnValue("PageDesignerType", attrib.DesignerType.AssemblyQualifiedName);
				}
				SchemaDataSource.Add(row);
				AddInnerPropertyChildProperties(parentControl, ip, innerPropertyDescriptor, isOneInnerProperty);
				var innerPropertyItems = ip as IEnumerable;
				if (innerPropertyItems != null) {
					AddControlInnerPropertyItemRows(parentControl, ip, innerPropertyItems, isOneInnerProperty);
				}
			}
		}

		/// <summary>
		/// Добавляет строки описания внутренних свойств элементов внутренних свойств.
		/// </summary>
		/// <param name="parentControl">Дизайнируемый элемент, владеющий свойствами.</param>
		private void AddControlInnerPropertyItemRows(IDesignItem parentControl, IDesignItem parentPropertyRef,
				IEnumerable innerPropertyItems, bool isOneInnerProperty) {
			// Adds one InnerPropertyItem row per collection item, parented to the control in the
			// single-inner-property shape and to the list otherwise. A PageControl item has its
			// own child controls added before its row, and the item's inner properties are added
			// after it.
			foreach (IDesignItem ipi in innerPropertyItems) {
				Entity row = CreateSchemaDataSourceRow(ipi, isOneInnerProperty ? parentControl : parentPropertyRef, PageSchemaDesignerNodeType.InnerPropertyItem, isOneInnerProperty);
				var insertedControl = ipi as PageControl;
				if (insertedControl != null) {
					InitializeSchemaDataSource(insertedControl);
				}
				SchemaDataSource.Add(row);
				if (ipi != null) {
					AddControlInnerPropertiesRows(ipi);
				}
			}
		}

		/// <summary>
		/// Добавляет в схему данных PageSchemaDataSource строку соответствующую объекту самой схемы.
		/// </summary>
		private void AddSchemaDataSourceTopLevelRow() {
			// The root row has a null ParentId. It uses the top-level control's UId and ID so that
			// selection and property changes on the schema map to it, and it is expandable only
			// when the schema has controls. In ID caption mode the schema name is shown, otherwise
			// its localized caption.
			Entity row = SchemaDataSource.CreateRow(true);
			row.SetColumnValue("UId", Schema.TopLevelControl.UId);
			row.SetColumnValue("ControlId", Schema.TopLevelControl.ID);
			row.SetColumnValue("ParentId", null);
			row.SetColumnValue("IsContainer", true);
			row.SetColumnValue("IsInherited", false);
			bool isExpandable = Schema.Controls.Count > 0;
			row.SetColumnValue("IsExpandable", isExpandable);
			row.SetColumnValue("NodeType", PageSchemaDesignerNodeType.PageSchema);
			row.SetColumnValue("Name", Schema.Name);
			row.SetColumnValue("TypeName", typeof(PageSchema).Name);
			string caption = Settings.StructureCaptionMode == DesigneModeManagerStructureCaptionMode.ID ? Schema.Name :
					Schema.Caption.Value;
			row.SetColumnValue("Caption", caption);
			SchemaDataSource.Add(row);
		}

		/// <summary>
		/// Adds the "Parameters" group row under the root with the fixed ParametersGroupUId, then
		/// one row per parameter. OnSelectionChanged recognizes the group by its ControlId
		/// "PageSchemaParameters".
		/// </summary>
		private void InitializePageSchemaPagameters() {
			Entity row = SchemaDataSource.CreateRow(true);
			row.SetColumnValue("UId", ParametersGroupUId);
			row.SetColumnValue("ControlId", "PageSchemaParameters");
			row.SetColumnValue("ParentId", Schema.TopLevelControl.UId);
			row.SetColumnValue("IsContainer", true);
			row.SetColumnValue("IsInherited", false);
			bool isExpandable = Schema.Parameters.Count > 0;
			row.SetColumnValue("IsExpandable", isExpandable);
			row.SetColumnValue("NodeType", PageSchemaDesignerNodeType.PageSchemaParametersGroup);
			row.SetColumnValue("Name", "Parameters");
			row.SetColumnValue("TypeName", typeof(PageSchemaParameterCollection).Name);
			string caption = Settings.StructureCaptionMode == DesigneModeManagerStructureCaptionMode.ID ? "Parameters" :
					new LocalizableString("Norlelia.UI.WebControls", "PageSchemaDesignModeManager.Parameters.Caption").Value;
			row.SetColumnValue("Caption", caption);
			SchemaDataSource.Add(row);
			foreach (PageSchemaParameter parameter in Schema.Parameters) {
				AddPageSchemaParameterDataSourceRow(parameter);
			}
		}

		/// <summary>
		/// The ControlId of a parameter row is the parameter's name, which is how
		/// OnSelectionChanged and OnControlRemove find parameters again. In Caption mode the
		/// caption is used only when it has a non-empty value; otherwise the name is shown.
		/// </summary>
		private void AddPageSchemaParameterDataSourceRow(PageSchemaParameter parameter) {
			Entity row = SchemaDataSource.CreateRow(true);
			row.SetColumnValue("UId", parameter.UId);
			row.SetColumnValue("ControlId", parameter.Name);
			row.SetColumnValue("ParentId", ParametersGroupUId);
			row.SetColumnValue("IsContainer", false);
			row.SetColumnValue("IsInherited", parameter.IsInherited);
			row.SetColumnValue("IsExpandable", false);
			row.SetColumnValue("NodeType", PageSchemaDesignerNodeType.PageSchemaParameter);
			row.SetColumnValue("Name", parameter.Name);
			row.SetColumnValue("TypeName", typeof(PageSchemaParameter).Name);
			string caption = parameter.Name;
			if (Settings.StructureCaptionMode == DesigneModeManagerStructureCaptionMode.Caption && 
				parameter.Caption.HasValue && !parameter.Caption.Value.Equals(string.Empty)) {
				caption = (string) parameter.Caption;
			}
			row.SetColumnValue("Caption", caption);
			SchemaDataSource.Add(row);
		}

		/// <summary>
		/// Инициализирует явно иерархическую колонку.
		/// </summary>
		protected override void InitializeSchemaDataSourceHierarchicalColumn() {
			// Rows form a tree through this Guid column: each row's ParentId holds its parent
			// row's UId.
			DataSourceStructure structure = SchemaDataSource.DefStructure;
			structure.HierarchicalColumnName = "ParentId";
			var dataValueTypeManager = (DataValueTypeManager) UserConnection.AppManagerProvider.GetManager(
					"DataValueTypeManager");
			var parentIdColumn = new DataSourceStructureColumn {
				Name = "ParentId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Guid"),
				Caption = "Родитель",
				IsVisible = false
			};
			structure.AddColumn(parentIdColumn);
		}

		/// <summary>
		/// Инициализирует специфичные колонки.
		/// </summary>
		protected override void InitializeSchemaDataSourceColumns() {
			// Adds the hidden columns that the row builders in this class write by name, after the
			// base columns. A column name missing here would leave SetColumnValue calls with that
			// name without a column to write to.
			base.InitializeSchemaDataSourceColumns();
			DataSourceStructure structure = SchemaDataSource.DefStructure;
			var dataValueTypeManager = (DataValueTypeManager) UserConnection.AppManagerProvider.GetManager(
					"DataValueTypeManager");
			var controlIdColumn = new DataSourceStructureColumn {
				Name = "ControlId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Идентификатор",
				IsVisible = false
			};
			structure.AddColumn(controlIdColumn);
			var parentControlIdColumn = new DataSourceStructureColumn {
				Name = "ParentControlId",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Идентификатор",
				IsVisible = false
			};
			structure.AddColumn(parentControlIdColumn);
			var columnNameColumn = new DataSourceStructureColumn {
				Name = "ColumnName",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "ColumnName",
				IsVisible = false
			};
			structure.AddColumn(columnNameColumn);
			var sourceNameColumn = new DataSourceStructureColumn {
				Name = "SourceName",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "SourceName",
				IsVisible = false
			};
			structure.AddColumn(sourceNameColumn);
			var parentTypeColumn = new DataSourceStructureColumn {
				Name = "ParentType",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Тип родителя",
				IsVisible = false
			};
			structure.AddColumn(parentTypeColumn);
			var isContainerColumn = new DataSourceStructureColumn {
				Name = "IsContainer",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "Контейнер",
				IsVisible = false
			};
			structure.AddColumn(isContainerColumn);
			var isInheritedColumn = new DataSourceStructureColumn {
				Name = "IsInherited",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "Наследник",
				IsVisible = false
			};
			structure.AddColumn(isInheritedColumn);
			var isExpandableColumn = new DataSourceStructureColumn {
				Name = "IsExpandable",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "Разворачиваемая",
				IsVisible = false
			};
			structure.AddColumn(isExpandableColumn);
			var dependenceColumn = new DataSourceStructureColumn {
				Name = "Dependences",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Зависимости",
				IsVisible = false
			};
			structure.AddColumn(dependenceColumn);
			var  isOneInnerPropertyColumn = new DataSourceStructureColumn {
				Name = "IsOneInnerProperty",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "Одно вложенное свойство",
				IsVisible = false
			};
			structure.AddColumn(isOneInnerPropertyColumn);
			var parentDependedColumn = new DataSourceStructureColumn {
				Name = "ParentDepended",
				DataValueType = dataValueTypeManager.GetInstanceByName("Boolean"),
				Caption = "Зависимости",
				IsVisible = false
			};
			structure.AddColumn(parentDependedColumn);
			var controlTypeColumn = new DataSourceStructureColumn {
				Name = "ControlType",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				Caption = "Тип",
				IsVisible = false
			};
			structure.AddColumn(controlTypeColumn);
			var pageDesignerTypeColumn = new DataSourceStructureColumn {
				Name = "PageDesignerType",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				IsVisible = false
			};
			structure.AddColumn(pageDesignerTypeColumn);
			var dragDropGroupColumn = new DataSourceStructureColumn {
				Name = "DragDropGroup",
				DataValueType = dataValueTypeManager.GetInstanceByName("Text"),
				IsVisible = false
			};
			structure.AddColumn(dragDropGroupColumn);
		}

		/// <summary>
		/// changedSettingsList is a JSON array of {column, value} pairs. Surrounding double quotes
		/// are trimmed, so "\"true\"" becomes "true". Only ShowControlTypes is written into the
		/// first settings row here, converted with Convert.ToBoolean, which throws FormatException
		/// for text other than true or false. The base class handles the rest.
		/// </summary>
		protected override void OnSettingChanged(object sender, AjaxEventArgs e) {
			Entity row = SettingsDataSource.Rows[0];
			var jArray = (JArray) Json.Deserialize(e.ExtraParameters["changedSettingsList"]);
			for(int i = 0; i < jArray.Count; i++) {
				string column = jArray[i].Value<string>("column").Trim(new [] {'"'});
				string value = jArray[i].Value<string>("value").Trim(new [] {'"'});
				if (string.CompareOrdinal(column, "ShowControlTypes") == 0) {
					bool val = Convert.ToBoolean(value, CultureInfo.InvariantCulture);
					row.SetColumnValue(column, val);
				}
			}
			base.OnSettingChanged(sender, e);
		}

		/// <summary>
		/// After the base settings are applied, the changed columns of every settings row are
		/// scanned. A ShowControlTypes value that differs from the current setting updates
		/// Settings, is recorded in args.ChangedSettings, and makes the result true.
		/// </summary>
		protected override bool ApplySettings(ref SettingEventArgs args) {
			bool isChanged = base.ApplySettings(ref args);
			foreach (Entity mRow in SettingsDataSource.Rows) {
				foreach (EntityColumnValue column in mRow.GetChangedColumnValues()) {
					if (string.CompareOrdinal(column.Name, "ShowControlTypes") == 0) {
						var showControlTypes = Convert.ToBoolean(column.Value, CultureInfo.InvariantCulture);
						if (Settings.ShowControlTypes != showControlTypes) {
							Settings.ShowControlTypes = showControlTypes;
							isChanged = true;
							args.ChangedSettings.Add(column.Name, showControlTypes);
						}
					}
				}
			}
			return isChanged;
		}


		/// <summary>
		/// Переопределяет поведение перед прорисовкой элемента управления.
		/// </summary>
		/// <param name="e">Аргументы события.</param>
		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			// The client script include is registered only on full page requests, not on Ajax
			// requests.
			if (Ext.IsAjaxRequest) {
				return;
			}
			ScriptManager.RegisterClientScriptIncludeInternal(typeof(PageSchemaDesignModeManager),
				"rm=Norlelia.UI.WebControls&r=schemadesignmodemanager.js");
		}

		/// <summary>
		/// Инициализирует события AJAX.
		/// </summary>
		protected override void InitializeInternalAjaxEvents() {
			// Each handler reads exactly the keys registered here, so renaming a parameter on one
			// side requires renaming it on the other. Raw mode passes the value unquoted, so the
			// second argument names a client-side expression.
			base.InitializeInternalAjaxEvents();
			AjaxEvents.PropertyChanged.Event += OnPropertyChanged;
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyName", "propertyName", ParameterMode.Raw));
			AjaxEvents.PropertyChanged.ExtraParameters.Add(new Parameter("propertyValue", "propertyValue", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.Event += OnControlsAdd;
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("parentId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("data", "data", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("targetControlId", "targetControlId", ParameterMode.Raw));
			AjaxEvents.ItemsAdd.ExtraParameters.Add(new Parameter("movePosition", "movePosition", ParameterMode.Raw));
			AjaxEvents.ItemRemove.Event += OnControlRemove;
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("parentItemId", "parentItemId", ParameterMode.Raw));
			AjaxEvents.ItemRemove.ExtraParameters.Add(new Parameter("parentPropertyId", "parentPropertyId", ParameterMode.Raw));
			AjaxEvents.ItemMove.Event += OnControlMove;
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("parentId", "parentId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("itemId", "itemId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("position", "position", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("targetControlId", "targetControlId", ParameterMode.Raw));
			AjaxEvents.ItemMove.ExtraParameters.Add(new Parameter("movePosition", "movePosition", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.Event += OnSelectionChanged;
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("selectedItemId", "selectedItemId", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("requireTypeDescriptor", "requireTypeDescriptor", ParameterMode.Raw));
			AjaxEvents.SelectionChanged.ExtraParameters.Add(new Parameter("usageType", "usageType", ParameterMode.Raw));
		}
		#endregion

		#region Methods: Protected
		/// <summary>
		/// In ID mode the name is returned; otherwise the caption value, falling back to the name
		/// when the caption is null or empty. Tree rows get their Caption column from here.
		/// </summary>
		protected virtual string GetCaption(IDesignItem item) {
			if (Settings.StructureCaptionMode == DesigneModeManagerStructureCaptionMode.ID) {
				return item.Name;
			}
			if (LocalizableString.IsNullOrEmpty(item.Caption)) {
				return item.Name;
			} else {
				return item.Caption.Value;
			}
		}

		protected virtual string GetCaption(MetaItem item) {
			if (Settings.StructureCaptionMode == DesigneModeManagerStructureCaptionMode.ID) {
				return item.Name;
			}
			// MetaItem exposes no typed caption here, so the Caption property is read by
			// reflection and cast to LocalizableString.
			var caption = (LocalizableString) ReflectionUtilities.GetPropertyValue(item, "Caption");
			if (LocalizableString.IsNullOrEmpty(caption)) {
				return item.Name;
			} else {
				return caption.Value;
			}
		}
		#endregion

		#region Methods: Public
		public override DesignModeClassDescriptor GetClassDescriptor(Type type, DesignModeUsageType usageType, IMetaItem item) {
			// In extend-parent edit mode the ParentSchemaUId property of the descriptor returned
			// by the base is marked required; otherwise the base result is returned unchanged.
			var rootDescriptor = base.GetClassDescriptor(type, usageType, item);
			if (!UseExtendParentEditMode) {
				return rootDescriptor;
			}
			var baseTypeDescriptor = rootDescriptor.Properties.FindByName("ParentSchemaUId");
			if (baseTypeDescriptor != null) {
				baseTypeDescriptor.IsRequired = true;
			}
			return rootDescriptor;
		}

		/// <summary>
		/// Ищет элемент управления схемы по идентификатору.
		/// </summary>
		/// <param name="id">Идентификатор элемента.</param>
		public PageControl FindPageControl(string id, bool ignorePageControl = false) {
			// The lookup is delegated to the schema, by id only.
			return Schema.FindPageControl(id);
		}
		
		/// <summary>
		/// Возвращает вложенный элемент управления по указанному описанию внутреннего свойства.
		/// </summary>
		/// <param name="descriptor">Описание внутреннего свойства.</param>
		/// <param name="parent">Вложенный элемент управления</param>
		public IDesignItem GetInnerPropertyRef(DesignModePropertyDescriptor descriptor, IDesignItem parent) {
			// Reads the inner property through reflection. The result is null when the value is
			// null or is not an IDesignItem, and the row builders turn that into
			// UnsupportedTypeException.
			return descriptor.PropertyInfo.GetValue(parent, null) as IDesignItem;
		}
		
		/// <summary>
		/// Проверяет, что элемент содержит единственное внутреннее свойство без флага AlwaysVisibleInnerProperty
		/// и без собственных внутренних свойств.
		/// </summary>
		/// <param name="parent">Элемент управления</param>
		public bool CheckForOnesInnerProperty(IDesignItem parent) {
			// True only when the item's type has exactly one inner property, that property is not
			// flagged AlwaysVisibleInnerProperty, and its own type has no inner properties.
			// Example: one flat collection property gives true; two inner properties, or one with
			// nested ones, give false. In this shape the tree hides the property node and shows
			// its items directly under the item.
			if (parent == null) {
				return false;
			}
			var rootDescriptor = GetClassDescriptor(parent.GetType(), parent as IMetaItem);
			var collection = rootDescriptor.InnerProperties;
			if (collection == null || collection.Count != 1) {
				return false;
			}
			var innerPropertyDescriptor = rootDescriptor.InnerProperties[0];
			return (!innerPropertyDescriptor.AlwaysVisibleInnerProperty && (innerPropertyDescriptor.ClassDescriptor.InnerProperties.Count == 0));
		}
		
		/// <summary>
		/// Создает строку для таблицы PageSchemaDataSource.
		/// </summary>
		/// <param name="item">Объект области дизайнера.</param>
		/// <param name="parent">Родительский объект.</param>
		/// <param name="nodeType">Тип данного объекта.</param>
		/// <param name="isOneInnerProperty">Признак того, что в родительском элементе управления
		/// присутствует в единственном экземпляре внутреннее свойство.</param>
		/// <returns>Ссылка на созданную строку.</returns>
		public Entity CreateSchemaDataSourceRow(IDesignItem item, IDesignItem parent, PageSchemaDesignerNodeType nodeType,
				bool isOneInnerProperty) {
			// Builds the row without adding it; callers add it or insert it relative to an anchor.
			// A PageControl is resolved with GetInstanceByName on its CLR type name, while other
			// items use FindInstanceByName and may get no control type, in which case no
			// dependency flags are set. EntityDataSource controls and columns found in their owner
			// structure get DragDropGroup "DesignerDD".
			Entity row = SchemaDataSource.CreateRow(true);
			row.SetColumnValue("UId", item.UId);
			row.SetColumnValue("ControlId", item.ID);
			row.SetColumnValue("NodeType", nodeType);
			row.SetColumnValue("Name", item.Name);
			row.SetColumnValue("Caption", GetCaption(item));
			row.SetColumnValue("TypeName", item.GetType().Name);
			row.SetColumnValue("IsContainer", ControlIsContainer(item));
			row.SetColumnValue("IsInherited", item.IsInherited);
			row.SetColumnValue("IsOneInnerProperty", isOneInnerProperty);
			row.SetColumnValue("IsExpandable", GetIsExpandable(item));
			if (parent != null) {
				row.SetColumnValue("ParentId", parent.UId);
				row.SetColumnValue("ParentType", parent.GetType().Name);
			}
			// When flagged, ParentControlId is set to the ID of the item's own inner property,
			// provided the item's type has exactly one.
			if(isOneInnerProperty) {
				var descriptor = GetClassDescriptor(item.GetType(), item as IMetaItem);
				if(descriptor != null && descriptor.InnerProperties.Count == 1) {
					var propertyItem = GetInnerPropertyRef(descriptor.InnerProperties[0], item);
					if(propertyItem != null) {
						row.SetColumnValue("ParentControlId", propertyItem.ID);
					}
				}
			}
			PageSchemaControlType schemaControlType;
			if (item is PageControl) {
				string xtype = item.GetType().Name;
				schemaControlType = PageSchemaControlTypeManager.GetInstanceByName(xtype);
				row.SetColumnValue("ControlType", schemaControlType.Name);
				if (schemaControlType.Name.Equals("EntityDataSource")) {
					row.SetColumnValue("DragDropGroup", "DesignerDD");
				}
			} else {
				row.SetColumnValue("ControlType", item.GetType().Name);
				schemaControlType = PageSchemaControlTypeManager.FindInstanceByName(item.GetType().Name);
			}
			// Устанавливение флагов зависимости.
			if (schemaControlType != null) {
				PageSchemaControlDesigner designer = schemaControlType.Designer;
				if (designer.ParentDepended) {
					row.SetColumnValue("ParentDepended", true);
				}
				PageSchemaControlTypeDependenceCollection dependenceCollection = designer.DependenceCollection;
				if (dependenceCollection.Count > 0) {
					row.SetColumnValue("Dependences", Json.Serialize(dependenceCollection, _converter));
				}
			}
			var column = item as DataSourceStructureColumn;
			if (column != null) {
				// A column row needs its collection as parent; the column's index in the owning
				// structure decides whether it can be dragged.
				var owner = parent as DataSourceStructureColumnCollection;
				int index = owner.Owner.Columns.IndexOf(column);
				if (index != -1) {
					row.SetColumnValue("DragDropGroup", "DesignerDD");
				}				
			}
			return row;
		}
		
		public void Initialize(PageControl topLevelControl) {
			// Design-mode flagging of the whole tree runs on every request, including Ajax ones.
			// The client hook that reports property-grid edits is attached only on full page
			// requests.
			base.Initialize();
			InitializeDesignerPageControl(topLevelControl);
			if (Ext.IsAjaxRequest) {
				return;
			}
			PropertyDataSource.AjaxEvents.DataChanged.OnClientEvent = string.Format(
				"{0}.onPropertyDataSourceDataChanged(row, columnName);",
				ClientID
			);
		}


		/// <summary>
		/// Инициализирует структуру DefStructure источника данных схемы.
		/// </summary>
		public void InitializeSchemaDataSourceDefStructure(PageSchema source) {
			InitializeSchemaDataSourceDefStructure();
		}

		/// <summary>
		/// Инициализирует источник данных SchemaDataSource.
		/// </summary>
		public void InitializeSchemaDataSource() {
			// Rebuilds the tree in a fixed order: clear, root row, control rows, then the
			// parameter group and its rows.
			SchemaDataSource.Clear();
			AddSchemaDataSourceTopLevelRow();
			InitializeSchemaDataSource(Schema.TopLevelControl);
			InitializePageSchemaPagameters();
		}

		/// <summary>
		/// Задает значение свойства элемента на-время выполнения.
		/// </summary>
		/// <param name="control">Элемент управления, свойству которого необходимо задать значение.</param>
		/// <param name="propertyName">Имя свойства, для которого необходимо задать значение.</param>
		/// <param name="propertyValue">Значение, которое необходимо задать.</param>
		public void SetPropertyValue(PageControl control, string propertyName, object propertyValue) {
			// The value is set by reflection with no schema event, no tree update and no client
			// script, unlike ChangeProperty.
			ReflectionUtilities.SetPropertyValue(control, propertyName, propertyValue);
		}

		/// <summary>
		/// Создает элемент управления и добавляет его в коллекцию внутренностей элемента управления.
		/// </summary>
		/// <param name="controlType">Префаб типа элемента.</param>
		public void AddInnerPropertyItem(PageSchemaControlType controlType, PageControl parentControl, IDesignItem parentProperty,
				bool isOneInnerProperty) {
			// Creates an item of controlType and appends it to the parentProperty list, which must
			// implement IList or the cast throws. The item is also attached to the parent's Items
			// when both sides allow it, otherwise to Controls when it is a PageControl, and a
			// clone goes into the Page tree. A tree row is parented to the control in the
			// single-inner-property shape and to the list otherwise. The data source is reloaded,
			// the item selected, and visible types are announced to the client with index -1.
			string initialSerializationConfig;
			IDesignItem innerControl = CreateDesignItem(controlType, out initialSerializationConfig);
			var innerPropertyContentControl = innerControl as IContent;
			if (innerPropertyContentControl != null) {
				// IContent items created this way have AllowAddBody set to false.
				innerPropertyContentControl.AllowAddBody = false;
			}
			var innerPropertyCollection = (IList)parentProperty;
			innerPropertyCollection.Add(innerControl);
			var innerPageControl = innerControl as PageControl;
			if (innerPageControl != null) {
				innerPageControl.IsDesignMode = true;
			}
			if (parentControl is Container && (innerControl is Component)) {
				((Container)parentControl).Items.Add((Component)innerControl);
			}else if (innerPageControl != null) {
				parentControl.Controls.Add(innerPageControl);
			}
			var clientControl = Page.FindControl(parentControl.ID);
			if ((clientControl != null) && (innerPageControl != null)) {
				clientControl.Controls.Add((PageControl)innerPageControl.Clone());
			}
			Entity row = CreateSchemaDataSourceRow(innerControl, isOneInnerProperty ? parentControl : parentProperty, PageSchemaDesignerNodeType.InnerPropertyItem, isOneInnerProperty);
			row.SetColumnValue("Caption", GetCaption(innerControl));
			SchemaDataSource.Add(row);
			AddControlInnerPropertiesRows(innerControl);
			SchemaDataSource.LoadRows(null);
			SelectItem(parentControl.ID, innerControl.ID);
			if (controlType.IsVisible) {
				string config = GetCreateControlConfig(parentControl, innerControl, controlType, -1, initialSerializationConfig);
				ScriptManager.AddScript("{0}.onControlsAddResponse({1});", ClientID, config, initialSerializationConfig);
			}
		}

		/// <summary>
		/// Создает встроеннный элемент управдения и добавляет его в коллекцию элемента управления.
		/// </summary>
		public void AddDataSourceStructureInnerPropertyItem(IDesignItem parentProperty, 
			string metaPath, bool isDataSourceStructureItemFlag) {
			// Two parent kinds are handled. A column collection asks its owning structure for a
			// new column by meta path, as a quick-view column when the flag is false. A filter
			// collection gets a parameterized equality filter on the meta path when the flag is
			// false, or an empty filter group when it is true, and the new item is then given a
			// unique name. Either way a tree row is added under parentProperty without the
			// single-inner-property handling, followed by its inner rows and a reload.
			IDesignItem innerControl = null;
			var structureCollection = parentProperty as DataSourceStructureColumnCollection;
			if (structureCollection != null) {				
				var structure = structureCollection.Owner;
				innerControl = isDataSourceStructureItemFlag
					? structure.AddColumnByMetaPath(metaPath)
					: structure.AddQuickViewColumnByMetaPath(metaPath);
			}
			else {
				var filterCollection = parentProperty as DataSourceFilterCollection;
				if (filterCollection != null) {
					// The owning data source is found by walking filter groups up to the root
					// collection, and its schema is needed to build the filter.
					var parentEntityControl = (EntityDataSource) GetParentDataSource(filterCollection);
					var filterStructure =
						(DataSourceStructure) Schema.TopLevelControl.FindParentDesignItemByUId(parentProperty.UId);
					if (!isDataSourceStructureItemFlag) {
						var filterItem = filterStructure.CreateFilterWithParametersByMetaPath(parentEntityControl.Schema,
							FilterComparisonType.Equal,
							metaPath);
						innerControl = filterItem;
						filterCollection.Add(filterItem);
					}
					else {
						var group =
							filterStructure.CreateFiltersGroup(null);
						innerControl = group;
						filterCollection.Add(group);
					}
					string controlType = innerControl.GetType().Name;
					PageSchemaControlType schemaControlType =
						PageSchemaControlTypeManager.FindInstanceByName(controlType);
					Schema.SetUniqueNameAndCaptionForItem(innerControl, schemaControlType);
				}
			}	
			Entity row = CreateSchemaDataSourceRow(innerControl, parentProperty,
				PageSchemaDesignerNodeType.InnerPropertyItem, false);
			SchemaDataSource.Add(row);
			AddControlInnerPropertiesRows(innerControl);
			SchemaDataSource.LoadRows(null);
		}

		/// <summary>
		/// Climbs ParentGroup links until a collection has none and returns that collection's
		/// Owner. Example: a collection two groups deep takes two recursive calls before Owner is
		/// read.
		/// </summary>
		public object GetParentDataSource(DataSourceFilterCollection collection) {
			if (collection.ParentGroup == null) {
				return collection.Owner;
			}
			return GetParentDataSource(collection.ParentGroup);
		}

		/// <summary>
		/// Creates the control and places it. With a target, the Controls index is the target's
		/// index, one more for "Below", or Count for "Append"; containers compute a separate Items
		/// index the same way and fall back to position when the target is not in Items. Without a
		/// target, position is used, and a position at or past the end appends to Items. The tree
		/// row is inserted relative to the target, or relative to an anchor from
		/// SpecifyInsertRawParameters. Then come inner rows, reload, selection, the client config
		/// and a Page clone.
		/// </summary>
		public PageControl AddControl(PageSchemaControlType controlType, PageControl parentControl, int position,
            string targetControlId, string movePosition) {
			string initialSerializationConfig;
			PageControl control = CreateControl(controlType, out initialSerializationConfig);
			PageControl targetControl = null;
			control.IsDesignMode = true;
			Guid targetControlGuid = Guid.Empty;
			bool hasTargetControl = !string.IsNullOrEmpty(targetControlId);
			if (hasTargetControl) {
				targetControl = parentControl.FindPageControl(targetControlId, false);
                targetControlGuid = targetControl.UId;
			}
			int controlInsertIndex = -1;
			var controlAsContainer = parentControl.IsContainer ? parentControl as Container : null;
			if (hasTargetControl) {
				controlInsertIndex = parentControl.Controls.IndexOf(targetControl);
				// Example: Controls [A,B,C] with target B gives 2 for Below, 3 for Append and 1
				// for Above.
				if (movePosition == "Below" && controlInsertIndex < parentControl.Controls.Count) {
					controlInsertIndex++;
				} else if (movePosition == "Append") {
					controlInsertIndex = parentControl.Controls.Count;
				}
				if (parentControl.IsContainer && (control is Component)) {
					int litTargetControlIndex = controlAsContainer.Items.IndexOf(targetControl as Component);
					if (litTargetControlIndex != -1) {
						if (movePosition == "Below") {
							litTargetControlIndex++;
						} else if(movePosition == "Append") {
							// Append in Items uses the Items count.
							litTargetControlIndex = controlAsContainer.Items.Count;
						}
					} 
					controlAsContainer.Items.Insert(litTargetControlIndex == -1 ? position : litTargetControlIndex, (Component) control);
				} else {
					parentControl.Controls.AddAt(controlInsertIndex == -1 ? position : controlInsertIndex, control);
				}
			} else {
				if (parentControl.IsContainer && (control is Component)) {
					if (position >= controlAsContainer.Items.Count) {
						controlAsContainer.Items.Add((Component)control);
					} else {
						controlAsContainer.Items.Insert(position, (Component)control);
					}
				} else {
					parentControl.Controls.AddAt(position, control);	
				}				
			}
			Entity schemaDataSourceRow = CreateSchemaDataSourceRow(control, parentControl, PageSchemaDesignerNodeType.PageControl, CheckForOnesInnerProperty(control));
			PageControl newtargetControl;
			ItemMovePosition newRowMovePosition;
			SpecifyInsertRawParameters(parentControl, control, out newtargetControl, out newRowMovePosition);
			// movePosition is parsed only when there is a target, and Enum.Parse throws
			// ArgumentException for names outside ItemMovePosition. Without a target the row goes
			// beside the computed anchor.
			SchemaDataSource.Insert(schemaDataSourceRow, 
                Norlelia.Common.GuidUtilities.IsEmpty(targetControlGuid) ? newtargetControl.UId : targetControlGuid, 
				hasTargetControl ? (ItemMovePosition) Enum.Parse(typeof(ItemMovePosition), movePosition) : newRowMovePosition);
			AddControlInnerPropertiesRows(control);
			SchemaDataSource.LoadRows(null);
			SelectItem(string.Empty, control.ID);
			string config = GetCreateControlConfig(parentControl, control, controlType, position, initialSerializationConfig);
			ScriptManager.AddScript("{0}.onControlsAddResponse({1});", ClientID, config);
			if (Page != null) {
				// The clone is inserted at the Controls index even when the server control went
				// into a container's Items.
				System.Web.UI.Control clientControlLayout = Page.FindControl(parentControl.ID);
				clientControlLayout.Controls.AddAt(
					controlInsertIndex == -1 ? position : controlInsertIndex, (PageControl) control.Clone());
			}
			return control;	
		}

		/// <summary>
		/// The new parameter has only a fresh UId, and the tree row shows its (possibly empty)
		/// name. The client gets onControlsAddResponse(null), with no control config.
		/// </summary>
		public void AddPageParameter() {
			var parameter = new PageSchemaParameter(){
				UId = Guid.NewGuid()
			};
			Schema.Parameters.Add(parameter);
			AddPageSchemaParameterDataSourceRow(parameter);
			SchemaDataSource.LoadRows(null);
			ScriptManager.AddScript("{0}.onControlsAddResponse({1});", ClientID, "null");
		}

		/// <summary>
		/// Метод добавляет новый элемент из таблицы-источника данных на панель дизайна.
		/// </summary>
		/// <param name="controlType">Префаб типа элемента.</param>
		/// <param name="parentControl">Ссылка на родительский элемент управления.</param>
		public void AddControl(PageSchemaControlType controlType, PageControl parentControl) {
			// Appends at the end of the parent's Controls with no target, so the "Above" value is
			// never parsed.
			var position = parentControl.Controls.Count;
			AddControl(controlType, parentControl, position, string.Empty, "Above");
		}

		/// <summary>
		/// Осуществляет перемещение элемента управления.
		/// </summary>
		/// <param name="controlLayout">Элемент управления.</param>
		/// <param name="control">Элемент управления, который необходимо переместить.</param>
		/// <param name="position">Новая позиция элемента.</param>
		/// <param name="controlParentId">Идентификатор элемента.</param>
		/// <param name="targetParentId">Идентификатор целевого элемента.</param>
		/// <param name="targetControlId">Идентификатор целевого элемнета, относительно которого будет осуществлено перемещение.</param>
		/// <param name="movePosition">Позиция перемещения (Above или Below).</param>
		public void MoveControl(PageControl controlLayout, PageControl control, int position,
				string controlParentId, string targetParentId, string targetControlId, string movePosition) {
			// Used for client drops. A null target with Append lets the private overload derive
			// the response anchor from where the control lands.
			MoveControl(controlLayout, control, position, null, ItemMovePosition.Append, controlParentId, targetParentId,
					targetControlId, movePosition);
		}

		/// <summary>
		/// Осуществляет перемещение элемента управления.
		/// </summary>
		/// <param name="targetControl">Контрол над которым происходит перемещение.</param>
		/// <param name="control">Элемент управления, который необходимо переместить.</param>
		/// <param name="rowMovePosition">Расположение перемещаемого контрола относительно контрола, над которым происходит перемещение.</param>
		/// <param name="controlParentId">Идентификатор родительского элемента.</param>
		///<param name="targetParentId">Идентификатор целевого элемента.</param>
		public void MoveControl(PageControl targetControl, PageControl control, ItemMovePosition rowMovePosition, string controlParentId, string targetParentId) {
			// Translates a tree relation into a layout and an index, then calls the private
			// overload with empty ids. Append goes into the target, at the last index when the
			// control is already inside it, else at the end. Above and Below go into the target's
			// parent and allow for the shift caused by removing the control. Example: parent
			// [A,B,C,D], A above C gives 1 and D above B gives 1; A below C gives 2 and D below A
			// gives 1.
			int targetControlIndex;
			int targetControlCount = 0;
			int position = 0;
			int currentIndex;
			var descOverControl = targetControl;
			ItemMovePosition descMovePosition = rowMovePosition;
			switch (descMovePosition) {
				case ItemMovePosition.Append:
					if (descOverControl != null) {
						if (descOverControl.FindDesignItemByUId(control.UId) != null) {
							position = descOverControl.Controls.Count - 1;
						} else {
							position = descOverControl.Controls.Count > 0 ? descOverControl.Controls.Count : 0;
						}
					} else {
						descOverControl = (PageControl) targetControl.Parent;
						position = descOverControl.Controls.Count > 0 ? descOverControl.Controls.Count : 0;
						targetParentId = targetControl.UId.ToString();
					}
					targetControlCount = descOverControl.Controls.Count + 1;
					break;
				case ItemMovePosition.Above:
					descOverControl = (PageControl) targetControl.Parent;
					targetControlCount = descOverControl.Controls.Count;
					targetControlIndex = descOverControl.Controls.IndexOf(targetControl);
					currentIndex = descOverControl.Controls.IndexOf(control);
					// A control from another parent is treated as sitting after the end, and the
					// count grows by one to make room for it.
					if (currentIndex == -1) {
						currentIndex = targetControlCount;
						targetControlCount++;
					}
					if (targetControlIndex > currentIndex) {
						position = targetControlIndex > 0 ? targetControlIndex - 1 : targetControlIndex;
					} else {
						position = targetControlIndex == targetControlCount - 1 ? targetControlIndex - 1 : targetControlIndex;
					}
					break;
				case ItemMovePosition.Below:
					descOverControl = (PageControl) targetControl.Parent;
					targetControlCount = descOverControl.Controls.Count;
					position = targetControlIndex = descOverControl.Controls.IndexOf(targetControl);
					currentIndex = descOverControl.Controls.IndexOf(control);
					if (currentIndex == -1) {
						currentIndex = targetControlCount;
						targetControlCount++;
					}
					if (targetControlIndex < currentIndex) {
						position = targetControlIndex < targetControlCount - 1 ? targetControlIndex + 1 : targetControlIndex;
					}
					break;
			}
			// The position is clamped to 0 through count-1, where count already includes the extra
			// slot for a control coming from elsewhere.
			if (position > targetControlCount - 1) {
				position = targetControlCount - 1;
			}
			if (position < 0) {
				position = 0;
			}
			MoveControl(descOverControl, control, position, targetControl, rowMovePosition, controlParentId, targetParentId, string.Empty, string.Empty);
		}
		
		/// <summary>
		/// Перемещает произвольное вложенное свойство элмента.
		/// </summary>
		/// <param name="targetItem">Целевое свойство, в отношении которого перемещается свойство.</param>
		/// <param name="item">Перемещаемое свойство.</param>
		/// <param name="rowMovePosition">Позиция перемещения контрола с учет типа элемента.</param>
		/// <param name="parentItemId">Идентификатор родительского свойства перемещаемого свойства.</param>
		/// <param name="targetParentItemId">Идентификатор целевого свойства.</param>
		public void MoveInnerPropertyItem(IDesignItem targetItem, IDesignItem item, ItemMovePosition rowMovePosition, string parentItemId, 
				string targetParentItemId) {
			// Same index arithmetic as the tree-driven MoveControl, applied to inner-property
			// IList items found through Schema.FindParentDesignItemByUId. Appending into a
			// non-list target that has the single-inner-property shape uses that target's inner
			// list. The source list is the item's parent, or the first inner property of that
			// parent when the parent is not a list. Both lists are then handed to
			// MoveInnerPropertyDesignItem.
			int targetControlIndex;
			int targetControlCount = 0;
			int position = 0;
			IDesignItem targetControl = targetItem;
			IDesignItem parent = Schema.FindParentDesignItemByUId(targetItem.UId);
			var targetControlAsCollection = targetControl as IList;
			switch (rowMovePosition) {
				case ItemMovePosition.Append:
					if (targetControl != null) {
						if(!string.Equals(parentItemId, string.Empty) && targetControlAsCollection == null) {
							bool whilTargetControlHasOnesInnerProperty = CheckForOnesInnerProperty(targetItem);
							if(whilTargetControlHasOnesInnerProperty) {
								DesignModeClassDescriptor descriptor = GetClassDescriptor(targetItem.GetType(), targetItem as IMetaItem);
								DesignModePropertyDescriptor innerPropertyDescriptor = descriptor.InnerProperties[0];
								IDesignItem innerPropertyRef = GetInnerPropertyRef(innerPropertyDescriptor, targetItem);
								targetControlAsCollection = innerPropertyRef as IList;
							}
						}						
						if (Schema.FindDesignItem(item.ID) != null) {
							position = targetControlAsCollection.Count - 1;
						} else {
							position = targetControlAsCollection.Count > 0 ? targetControlAsCollection.Count : 0;
						}
					} else {
						targetControl = parent;
						targetControlAsCollection = targetControl as IList;
						position = targetControlAsCollection.Count > 0 ? targetControlAsCollection.Count : 0;
						targetParentItemId = targetItem.UId.ToString();
					}
					targetControlCount = targetControlAsCollection.Count + 1;
					break;
				case ItemMovePosition.Above:
					targetControl = parent;
					targetControlAsCollection = targetControl as IList;
					targetControlCount = targetControlAsCollection.Count;
					targetControlIndex = targetControlAsCollection.IndexOf(targetItem);
					int currentIndex = targetControlAsCollection.IndexOf(item);
					if (currentIndex == -1) {
						currentIndex = targetControlCount;
						targetControlCount++;
					}							
					if (targetControlIndex > currentIndex) {
						position = targetControlIndex > 0 ? targetControlIndex - 1 : targetControlIndex;
					} else {
						position = targetControlIndex == targetControlCount - 1 ? targetControlIndex - 1 : targetControlIndex;
					}							
					break;
				case ItemMovePosition.Below:
					targetControl = parent;
					targetControlAsCollection = targetControl as IList;
					targetControlCount = targetControlAsCollection.Count;
					position = targetControlIndex = targetControlAsCollection.IndexOf(targetItem);
					currentIndex = targetControlAsCollection.IndexOf(item);
					if (currentIndex == -1) {
						currentIndex = targetControlCount;
						targetControlCount++;
					}					
					if (targetControlIndex < currentIndex) {
						position = targetControlIndex < targetControlCount - 1 ? targetControlIndex + 1 : targetControlIndex;
					}							
					break;
			}
			if (position > targetControlCount - 1) {
				position = targetControlCount - 1;
			}
			if (position < 0) {
				position = 0;
			}			
			var sourceControl = Schema.FindParentDesignItemByUId(item.UId);
			var sourceControlAsCollection = sourceControl as IList;
			if (sourceControlAsCollection == null) {
				DesignModeClassDescriptor descriptor = GetClassDescriptor(sourceControl.GetType(), sourceControl as IMetaItem);
				DesignModePropertyDescriptor innerPropertyDescriptor = descriptor.InnerProperties[0];
				IDesignItem innerPropertyRef = GetInnerPropertyRef(innerPropertyDescriptor, sourceControl);
				sourceControlAsCollection = innerPropertyRef as IList;
			}		
			MoveInnerPropertyDesignItem(targetControl, item, position, targetItem, rowMovePosition, parentItemId,
					targetParentItemId, string.Empty, string.Empty, targetControlAsCollection, sourceControlAsCollection);
		}

		/// <summary>
		/// Осуществляет перемещение внутреннего свойства дизайн-элемента.
		/// </summary>
		/// <param name="controlLayout">Элемент, владеющий свойством.</param>
		/// <param name="control">Внутреннее свойство, которое необходимо переместить.</param>
		/// <param name="position">Новая позиция свойства.</param>
		/// <param name="controlParentId">Идентификатор родительского свойства перемещаемого свойства.</param>
		/// <param name="targetParentId">Идентификатор родительского свойства. Используется в случае перемещения без указанного целевого элемента.</param>
		/// <param name="targetControlId">Идентификатор цели перемещения. </param>
		/// <param name="movePosition">Позиция перемещения (Above или Below).</param>
		/// <param name="singleInnerPropertyTargetCollection">Коллекция, в которую необходимо переместить свойство.</param>
		/// <param name="singleInnerPropertySourceCollection">Коллекция, владеющая свойством.</param>
		public void MoveInnerPropertyDesignItem(IDesignItem controlLayout, IDesignItem control, int position, IDesignItem targetControl, ItemMovePosition rowMovePosition,
			string controlParentId, string targetParentId, string targetControlId, string movePosition, IList singleInnerPropertyTargetCollection,
				IList singleInnerPropertySourceCollection) {
			// With no source list, controlLayout serves as both source and destination. The
			// position is adjusted by GetItemInsertPosition using the source count before removal:
			// Below adds one and Append jumps to the count. The item is then removed and inserted,
			// or added when the position is past the end. Example: list [a,b,c], position 2,
			// Append gives 3, past the end of the two remaining items, so the item is appended.
			// The tree row moves beside the target with the same relation.
			IList controlInnerCollection = singleInnerPropertyTargetCollection;
			IList controlParent = singleInnerPropertySourceCollection;
			if (controlParent == null) {
				controlParent = (IList) controlLayout;
				controlInnerCollection = (IList) controlLayout;
			}
			position = GetItemInsertPosition(controlParent.Count, position, rowMovePosition.ToString());
			controlParent.Remove(control);
			if (position > controlInnerCollection.Count - 1) {
				controlInnerCollection.Add(control);
			} else {
				controlInnerCollection.Insert(position, control);
			}
			SchemaDataSource.Move(control.UId.ToString(), targetControl.UId.ToString(), rowMovePosition);
		}

		/// <summary>
		/// Удаляет элемент управления с панели дизайна.
		/// </summary>
		/// <param name="control">Ссылка на элемент управления.</param>
		/// <exception cref="NullOrEmptyException">Сгенерировано исключение NullOrEmptyException.</exception>
		public void RemoveControl(PageControl control) {
			// A null control throws NullOrEmptyException, and a detached control is left as it is.
			// Otherwise the control is removed from its parent's Items when the parent is a
			// container, then from Controls, from the tree by UId and from the Page clone tree,
			// and the client is told the control id and the parent id.
			if (control == null) {
				throw new NullOrEmptyException("control");
			}
			if (control.Parent == null) {
				return;
			}
			var parentControl = control.Parent as PageControl;
			if (parentControl != null && parentControl.IsContainer) {
				// Removal from Items comes first, while the control is still attached to its
				// parent.
				parentControl.RemoveItem(control);
			}
			control.Parent.Controls.Remove(control);
			SchemaDataSource.Remove(control.UId);
			if (Page != null) {
				System.Web.UI.Control clientControl = Page.FindControl(control.ID);
				if (clientControl.Parent != null) {
					clientControl.Parent.Controls.Remove(clientControl);
				}
			}
			ScriptManager.AddScript("{0}.onControlRemoveResponse('{1}', '{2}');", ClientID, control.ID,
				parentControl.ID);
		}
		#endregion
	 }
}
