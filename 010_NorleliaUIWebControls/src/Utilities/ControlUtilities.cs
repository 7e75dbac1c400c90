namespace Norlelia.UI.WebControls.Utilities
{
	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Data;
	using System.IO;
	using System.Text;
	using System.Web;
	using System.Web.UI;
	using System.Web.UI.HtmlControls;
	using Newtonsoft.Json;
	using Norlelia.Common;
	using Norlelia.Core;
	using Norlelia.Core.Configuration;
	using Norlelia.Core.DB;
	using Norlelia.Core.Entities;
	using Norlelia.UI.WebControls.Controls;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	public static class ControlUtilities {
		#region Methods : Private

		/// <summary>
		/// Search order: ASP.NET FindControl in seed's scope, then a manual walk of the container's
		/// children, then, when traverse is set, one naming level up. An HttpException from
		/// FindControl is ignored and the manual walk still runs.
		/// </summary>
		private static Control FindControl(Control seed, string id, bool traverse, Control branch) {
			if ((seed == null) || (string.IsNullOrEmpty(id))) {
				return null;
			}
			Control c = null;
			try {
				c = seed.FindControl(id);
				if (c != null) {
					return c;
				}
			} catch (HttpException) {
			}
			// With no naming container, only seed's direct children are compared, by ClientID and
			// ordinally.
			var container = ((seed is INamingContainer) ? seed : seed.NamingContainer);
			if (container == null) {
				foreach (Control control in seed.Controls) {
					if (id.Equals(control.ClientID, StringComparison.Ordinal)) {
						c = control;
						break;
					}
				}
			} else {
				string branchId = branch?.ID ?? string.Empty;
				foreach (Control control in container.Controls) {
					// The branch subtree was already searched one level down, so it is skipped by
					// ID. Children that have no children of their own are not examined here.
					if (!branchId.Equals(control.ID) && (control.HasControls())) {
						c = FindChildControl(control, id);
					}
					if (c != null) {
						break;
					}
				}
			}
			if (traverse && (c == null) && (container != null)) {
				// Climbs one naming level and passes the current container as branch so its
				// subtree is not searched again.
				c = FindControl(container.NamingContainer, id, traverse, container);
			}
			return c;
		}

		private static Control FindControlByType(Control seed, Type type, bool shallow, bool traverse,
				Control branch) {
			if ((seed == null) || (type == null)) {
				return null;
			}
			// The naming container is tested first, so the result can be seed's own container and
			// not a descendant.
			Control container = ((seed is INamingContainer) ? seed : seed.NamingContainer);
			if (container.IsTypeOf(type, shallow)) {
				return container;
			}
			Control c = null;
			string branchId = branch?.ID ?? string.Empty;
			foreach (Control control in container.Controls) {
				if (!branchId.Equals(control.ID)) {
					if (control.IsTypeOf(type, shallow)) {
						c = control;
					} else if (control.HasControls()) {
						c = FindChildControl(control, type, shallow);
					}
					if (c != null) {
						break;
					}
				}
			}
			if (traverse && (c == null)) {
				c = FindControlByType(container.NamingContainer, type, shallow, traverse, container);
			}
			return c;
		}

		/// <summary>
		/// Возвращает запрос для получения данных источника данных.
		/// </summary>
		/// <param name="dataSource">Источник данных.</param>
		/// <returns>Запрос.</returns>
		private static EntitySchemaQuery GetEntitySchemaQuery(DataSource dataSource)
		{
			DataSourceStructure dataSourceStructure = dataSource.CurrentStructure;
			// A structure with no columns is rejected before any query is built.
			if (dataSourceStructure.Columns.Count == 0) {
				throw new InvalidObjectStateException(string.Format(
					(string)new LocalizableString("Norlelia.UI.WebControls", "EntityDataSource.Exception.PropertyColumnsIsEmptyException"),
					dataSourceStructure.Name, dataSource.ID));
			}
			var query = new EntitySchemaQuery(dataSource.Schema);
			AddColumns(query, dataSourceStructure.Columns, dataSource);
			return query;
		}

		/// <summary>
		/// Добавляет колонки к запросу.
		/// </summary>
		/// <param name="query">Запрос.</param>
		/// <param name="columns">Список дополнительных колонок.</param>
		private static void AddColumns(EntitySchemaQuery query,
				IEnumerable<DataSourceStructureColumn> columns, DataSource dataSource = null)
		{
			foreach (DataSourceStructureColumn additionalColumn in columns) {
				// A column already in the query is not added again, but its UId, caption,
				// visibility and ordering are still overwritten from this entry.
				EntitySchemaQueryColumn schemaQueryColumn = query.Columns.FindByName(additionalColumn.Name);
				if (schemaQueryColumn == null) {
					if (additionalColumn.AggregationType == AggregationType.None) {
						schemaQueryColumn = query.AddColumn(additionalColumn.Path);
					} else {
						EntitySchemaQuery subQuery = null;
						schemaQueryColumn = query.AddColumn(
							additionalColumn.Path,
							additionalColumn.AggregationType.ToStrict(),
							out subQuery);
						// Only aggregated columns are renamed to the structure column name.
						schemaQueryColumn.Name = additionalColumn.Name;
						// dataSource is used here, so it must be passed whenever a column has
						// SubFilters. The filters are parsed against the subquery's root schema
						// and apply to the subquery only.
						if (!string.IsNullOrEmpty(additionalColumn.SubFilters)) {
							var subFilterConverter = new DataSourceFiltersJsonConverter(
							dataSource.UserConnection, subQuery.RootSchema) {
								PreventRegisteringClientScript = true
							};
							var dataSourceFilters = JsonConvert.DeserializeObject<DataSourceFilterCollection>(additionalColumn.SubFilters,
								new JsonConverter[] { subFilterConverter });
							subQuery.Filters.Add(dataSourceFilters.ToEntitySchemaQueryFilterCollection(subQuery));
						}

					}
				}
				// An empty UId is replaced with a new Guid, so such columns get a different UId on
				// every call.
				schemaQueryColumn.UId = !additionalColumn.UId.IsEmpty() ? additionalColumn.UId : Guid.NewGuid();
				// A null caption keeps the caption the query already assigned.
				if (additionalColumn.Caption != null) {
					schemaQueryColumn.Caption = additionalColumn.Caption;
				}
				schemaQueryColumn.IsAlwaysSelect = additionalColumn.IsAlwaysSelect;
				schemaQueryColumn.IsVisible = additionalColumn.IsVisible;
				schemaQueryColumn.OrderDirection = additionalColumn.OrderDirection;
				schemaQueryColumn.OrderPosition = additionalColumn.OrderPosition;
			}
		}

		#endregion

		#region Method: Public

		public static bool IsEmptyObject(string value) {
			// Exact comparison: "{ }" or a padded "[]" does not count as empty.
			return ((string.IsNullOrEmpty(value)) || value.Equals("{}") || value.Equals("[]"));
		}

		public static string GetClientConfig(this IManualConfigSerialization source,
				IManualConfigSerialization owner = null) {
			using (var sw = new StringWriter())  {
				var settings = new JsonDataWriterSettings() {
					WriteDefValues = false,
					QuoteName = false,
					AutoStartObject = false
				};
				var writer = new ClientConfigWriter(settings, sw);
				writer.WriteStartObject();
				source.WriteInitialConfig(writer, owner);
				writer.WriteFinishObject();
				return sw.ToString();
			}
		}

		/// <summary>
		/// Проходит всёрево из компонентов начиная с заданного, каждый элемент обрабатывается 
		/// делегатом. Поиск списочный.
		/// </summary>
		/// <param name="rootControl">Контрол построения дерева.</param>
		/// <param name="handler">Обработчик элемента дерева.</param>
		public static void ControlsTreeRecursiveLoop(Control rootControl, EventHandler handler) {
			// Pre-order walk: the handler gets the parent before its children, with the control as
			// sender.
			handler.Invoke(rootControl, EventArgs.Empty);
			foreach (Control nestedControl in rootControl.Controls) {
				ControlsTreeRecursiveLoop(nestedControl, handler);
			}
		}

		/// <summary>
		/// Рекурсивный поиск компонентов по заданному условию.
		/// </summary>
		/// <param name="source">Список компонентов из которого выполняется поиск.</param>
		/// <param name="predicate">Условие поиска компонента.</param>
		/// <returns>Список найденных компонентов.</returns>
		public static IEnumerable<Component> FindChildrenComponents(this IEnumerable<Component> source, Func<Component, bool> predicate) {
			// Pre-order collection. It descends only into TabPanel.Tabs, Tab.Items and
			// ControlLayout.Items; other containers are not entered.
			var children = new List<Component>();
			foreach (Component component in source) {
				if (predicate(component)) {
					children.Add(component);
				}
				var tabPanel = component as TabPanel;
				if  (tabPanel != null) {
					children.AddRange(FindChildrenComponents(tabPanel.Tabs, predicate));
				}
				var tab = component as Tab;
				if  (tab != null) {
					children.AddRange(FindChildrenComponents(tab.Items, predicate));
				}
				var controlLayout = component as ControlLayout;
				if  (controlLayout != null) {
					children.AddRange(FindChildrenComponents(controlLayout.Items, predicate));
				}
			}
			return children;
		}

		public static void PageContainerHelperGenerateScript(this WebControl source, StringBuilder sb) {
			// Parent must be a WebControl, otherwise parentControl is null and building the script
			// throws. The child is added before doLayout runs.
			var parentControl = source.Parent as WebControl;
			sb.AppendLine($"{parentControl.ClientID}.add({source.ClientID});");
		    sb.AppendLine($"{parentControl.ClientID}.doLayout();");
		}

		public static void GenerateScript(this WebControl source, StringBuilder sb, bool onlyStandAlone,
				ScriptManager scriptManager) {
			// The count is read once, so controls added during the loop are not visited.
			int controlsCount = source.Controls.Count;
			if (controlsCount > 0) {
				for (int i = 0; i < controlsCount; i++) {
					var webControl = source.Controls[i] as WebControl;
					if (webControl != null) {
						webControl.CreatedByAjax = true;
						// Callback script monitoring is off while the constructor is generated and
						// is turned back on afterwards.
						webControl.AllowCallbackScriptMonitoring = false;
						if (webControl is DataSource) {
							var sbForBeforeClientInit = new StringBuilder();
							// A DataSource's descendants and its own constructor go to a separate
							// before-client-init script, not to sb.
							GenerateScript(webControl, sbForBeforeClientInit, false, scriptManager);
							if (!onlyStandAlone || webControl.IsStandAloneControl) {
								sbForBeforeClientInit.AppendLine(webControl.GetSafeConstructorByAjax(string.Empty, true));
							}
							scriptManager.RegisterBeforeClientInitByAjaxScript(sbForBeforeClientInit.ToString());
						} else {
							// Children are emitted before their parent, so nested constructors
							// come ahead of the container's. Nested calls pass onlyStandAlone
							// false, so every descendant gets a constructor.
							GenerateScript(webControl, sb, false, scriptManager);
							if (!onlyStandAlone || webControl.IsStandAloneControl) {
								sb.AppendLine(webControl.GetSafeConstructorByAjax(string.Empty, false));
							}
						}
						webControl.AllowCallbackScriptMonitoring = true;
					}
				}
			}
		}

		public static void SetDesignItemUId(IDesignItem item) {
			item.UId = Guid.NewGuid();
			// The "N" format gives 32 hex digits with no hyphens, so the ID is 33 characters and
			// always starts with a letter.
			item.ID = "c" + item.UId.ToString("N");
		}

		/// <summary>
		/// Ищет список контролов рекурсивно заданного типа начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <returns>Список контролов.</returns>
		public static List<T> FindControls<T>(Control seed) where T: Control {
			return FindControls<T>(seed, false);
		}

		/// <summary>
		/// seed itself is never included. A matching control is still searched into, so nested
		/// matches follow it in pre-order. A null seed throws here, unlike FindChildControl, which
		/// returns null.
		/// </summary>
		public static List<T> FindControls<T>(Control seed, bool shallow) where T : Control {
			if (seed == null) {
				throw new ArgumentNullException(nameof(seed));
			}
			var result = new List<T>();
			foreach (Control control in seed.Controls) {
				if ((control.IsTypeOf(typeof(T), shallow))) {
					result.Add(control as T);
				}
				if (control.HasControls()) {
					result.AddRange(FindControls<T>(control, shallow));
				}
			}
			return result;
		}

		/// <summary>
		/// Ищет контрол рекурсивно заданного типа начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <param name="type">Типа контрола для поиска.</param>
		/// <param name="shallow">Учитывать приведение типов.</param>
		/// <returns>Контрол.</returns>
		public static Control FindChildControl(Control seed, Type type, bool shallow) {
			// Depth-first, first match wins. A matching control's descendants are not searched,
			// and seed itself is never tested.
			if ((seed == null) || (type == null)) {
				return null;
			}
			Control c = null;
			foreach (Control control in seed.Controls) {
				if (control.IsTypeOf(type, shallow)) {
					c = control;
				} else if (control.HasControls()) {
					c = FindChildControl(control, type, shallow);
				}
				if (c != null) {
					return c;
				}
			}
			return null;
		}

		/// <summary>
		/// Ищет контрол рекурсивно заданного идентификатора начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <param name="id">Идентификатор контрола.</param>
		/// <returns>Контрол.</returns>
		public static Control FindChildControl(Control seed, string id) {
			// FindControl stays within one naming container, so the loop then descends into every
			// child that has children to reach nested containers.
			if ((seed == null) || (string.IsNullOrEmpty(id))) {
				return null;
			}
			Control c = null;
			try {
				c = seed.FindControl(id);
				if (c != null) {
					return c;
				}
			} catch (HttpException) {
			}
			foreach (Control control in seed.Controls) {
				if (control.HasControls()) {
					c = FindChildControl(control, id);
					if (c != null) {
						return c;
					}
				}
			}
			return c;
		}

		/// <summary>
		/// Ищет контрол рекурсивно заданного идентификатора начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <param name="id">Идентификатор контрола.</param>
		/// <param name="traverse">Логический признак осуществлять обход всего дерева контролов.</param>
		/// <param name="branch">Контрол в котором уже выполнялся поиск.</param>
		/// <returns>Контрол заданного типа.</returns>
		/// <exception cref="System.InvalidCastException">The Control ID ('{0}') was found, but it was not
		/// a type of {1}. The found Control was a type of {2}.</exception>
		public static T FindControl<T>(Control seed, string id, bool traverse, Control branch) where T: Control {
			Control control = FindControl(seed, id, traverse, branch);
			// A control found with the wrong type throws rather than returning null. Not found
			// returns null.
			if ((control != null) && !(control is T)) {
				throw new InvalidCastException(string.Format("The Control ID ('{0}') was found, " +
					"but it was not a type of {1}. The found Control was a type of {2}.", id, typeof(T), control.GetType()));
			}
			return control as T;
		}

		/// <summary>
		/// Ищет контрол рекурсивно заданного идентификатора начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <param name="id">Идентификатор контрола.</param>
		/// <returns>Контрол заданного типа.</returns>
		/// <exception cref="System.InvalidCastException">The Control ID ('{0}') was found, but it was not
		/// a type of {1}. The found Control was a type of {2}.</exception>
		public static T FindControl<T>(Control seed, string id) where T: Control {
			// This overload always climbs the naming container chain.
			return FindControl<T>(seed, id, true, null);
		}

		/// <summary>
		/// Ищет контрол рекурсивно заданного идентификатора начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <param name="id">Идентификатор контрола.</param>
		/// <param name="traverse">Логический признак осуществлять обход всего дерева контролов.</param>
		/// <returns>Контрол заданного типа.</returns>
		/// <exception cref="System.InvalidCastException">The Control ID ('{0}') was found, but it was not
		/// a type of {1}. The found Control was a type of {2}.</exception>
		public static T FindControl<T>(Control seed, string id, bool traverse) where T: Control {
			return FindControl<T>(seed, id, traverse, null);
		}

		/// <summary>
		/// Ищет список всех контролов с определенным идентификатором начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <param name="id">Идентификатор контрола.</param>
		/// <returns>Список контролов.</returns>
		public static List<Control> FindControls(Control seed, string id) {
			var result = new List<Control>();
			// Collects every match in the subtree, including duplicates. Controls without an ID
			// never match, and seed must not be null.
			foreach (Control control in seed.Controls) {
				if ((control.ID != null) && control.ID.Equals(id)) {
					result.Add(control);
				}
				if (control.HasControls()) {
					result.AddRange(FindControls(control, id));
				}
			}
			return result;
		}

		/// <summary>
		/// Ищет контрол рекурсивно заданного идентификатора начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <param name="id">Идентификатор контрола.</param>
		/// <param name="traverse">Логический признак осуществлять обход всего дерева контролов.</param>
		/// <returns>Контрол.</returns>
		public static Control FindControl(Control seed, string id, bool traverse) {
			return FindControl(seed, id, traverse, null);
		}

		/// <summary>
		/// Ищет контрол рекурсивно заданного типа начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <param name="type">Типа контрола для поиска.</param>
		/// <param name="shallow">Учитывать приведение типов.</param>
		/// <returns>Контрол.</returns>
		public static Control FindControl(Control seed, Type type, bool shallow) {
			return FindControlByType(seed, type, shallow, true, null);
		}

		/// <summary>
		/// Ищет контрол рекурсивно заданного идентификатора начиная с передоваемого контрола.
		/// </summary>
		/// <param name="seed">Контрол построения дерева выполняя поиск.</param>
		/// <param name="id">Идентификатор контрола.</param>
		/// <returns>Контрол.</returns>
		public static Control FindControl(Control seed, string id) {
			return FindControl(seed, id, true, null);
		}

		/// <summary>
		/// Находит страницу по id в иерархии, поиск осуществляется только на родительской странице.
		/// </summary>
		/// <param name="source">Исходная страница.</param>
		/// <param name="id">Идентификатор страницы.</param>
		/// <returns>Страница.</returns>
		public static PageControl FindPageControl(this PageControl source, string id) {
			// The search climbs the whole naming container chain, not just the parent page. It
			// throws InvalidCastException when the ID belongs to a control that is not a
			// PageControl.
			return FindControl<PageControl>(source, id);
		}

		/// <summary>
		/// Проверяет является ли контрол родительским.
		/// </summary>
		/// <param name="parent">Родительский контрол.</param>
		/// <param name="child">Дочерний контрол.</param>
		/// <returns>Признак родительского контрола.</returns>
		public static bool IsChildOfParent(Control parent, Control child) {
			// Controls are compared by UniqueID, and a control is never its own child.
			if ((parent != null) && (child != null) && (!parent.UniqueID.Equals(child.UniqueID))) {
				Control seed = child.Parent;
				while (seed != null) {
					if (seed.UniqueID == parent.UniqueID) {
						return true;
					}
					seed = seed.Parent;
				}
			}
			return false;
		}

		/// <summary>
		/// Получает родительский контрол любого типа.
		/// </summary>
		/// <param name="control">Исходный контрол.</param>
		/// <param name="type">Тип родительского контрола.</param>
		/// <returns>Родительский контрол.</returns>
		public static Control GetTypeOfParent(Control control, Type type) {
			// The search starts at the parent, so the control itself is never returned. Subclasses
			// of type also match.
			Control seed = control.Parent;
			while (seed != null) {
				if (type.IsInstanceOfType(seed)) {
					return seed;
				}
				seed = seed.Parent;
			}
			return null;
		}

		/// <summary>
		/// Проверяет находится ли контрол в указанном типу.
		/// </summary>
		/// <param name="control">Исходный контрол.</param>
		/// <param name="type">Тип контрола.</param>
		/// <returns>Резултат.</returns>
		public static bool IsInTypeOf(Control control, Type type) {
			return (GetTypeOfParent(control, type) != null);
		}

		/// <summary>
		/// Загружает дерево контролов.
		/// </summary>
		/// <param name="schema">Схема страницы.</param>
		/// <param name="page">Страница.</param>
		/// <returns>Список верхних контролов.</returns>
		public static Collection<Control> LoadPageSchemaTopControls(PageSchema schema, Page page) {
			return null;
		}

		/// <summary>
		/// Загружает дерево контролов.
		/// </summary>
		/// <param name="schema">Схема страницы.</param>
		/// <param name="page">Страница.</param>
		public static void LoadPageSchemaControls(this Control source, PageSchema schema, Page page) {
		}

		/// <summary>
		/// Раскодирует строку.
		/// </summary>
		/// <param name="value">Строка.</param>
		/// <returns>Строка.</returns>
		public static string HtmlDecode(string value) {
			return HttpUtility.HtmlDecode(value);
		}

		/// <summary>
		/// Получает данные источника данных в формате csv.
		/// </summary>
		public static IEnumerable<string> DataSourceToCsv(EntityDataSource dataSource) {
			EntitySchemaQuery entitySchemaQuery = GetEntitySchemaQuery(dataSource);
			EntityDataSource.ApplyFilters(entitySchemaQuery, dataSource.CurrentStructure.Filters);
			// Filters are applied before the select query is reset and the entities are loaded.
			entitySchemaQuery.ResetSelectQuery();
			EntityCollection entityCollection = entitySchemaQuery.GetEntityCollection(dataSource.UserConnection);
			// Only the first character of the setting is used; for example, ";" becomes ';'. An
			// empty setting throws.
			char csvDelimiter = SysSettings.GetValue(dataSource.UserConnection, "CSVDelimiter").ToString()[0];
			var converter = new CsvConverter(csvDelimiter);
			// Entities are already loaded at this point, but CSV lines are produced only when the
			// result is enumerated.
			return converter.GetCsvContent(entitySchemaQuery, entityCollection);
		}

		/// <summary>
		/// Загружает данные из файла в формат байт.
		/// </summary>
		public static byte[] GetFileBytes(this HttpPostedFile source) {
			// A null file yields Stream.Null, which gives a zero-length array.
			var fileContent = GetFileContent(source);
			var bytes = new byte[fileContent.Length];
			fileContent.Read(bytes, 0, bytes.Length);
			return bytes;
		}

		public static Stream GetFileContent(this HttpPostedFile source) {
			if (source == null) {
				return Stream.Null;
			}
			return source.InputStream;
		}

		#endregion
	}
}
