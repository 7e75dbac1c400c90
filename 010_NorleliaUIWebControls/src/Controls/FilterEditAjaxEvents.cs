namespace Norlelia.UI.WebControls.Controls
{
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.Core;
	using Norlelia.Core.Entities;
	using Norlelia.Core.DB;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <span class="langru">Событийно-ориентированный программный интерфейс редактора фильтров.</span>
	/// <span class="langen">Represents event-driven programming interface for filter editor.</span>
	public class FilterEditAjaxEvents : ContainerAjaxEvents
	{

		#region Fields

		/// <summary>
		/// These events are not persisted to metadata and not cloned by this class; only the
		/// inherited Collapse and Expand are.
		/// </summary>
		private ComponentAjaxEvent _editFilter;
		private ComponentAjaxEvent _editRightExpressionColumn;
		private ComponentAjaxEvent _editrightexpressioncustomfilter;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		public FilterEditAjaxEvents(WebControl parentControl)
			: base(parentControl)
		{
		}

		#endregion

		#region Properties: Public, Design time, Server-side

		/// <span class="langru">
		/// Событие, возникающее при изменении фильтра.
		/// </span>
		[ListenerArgument(0, "parentGroupUId", typeof(string))]
		[ListenerArgument(1, "filterUId", typeof(string))]
		[ListenerArgument(2, "isAggregated", typeof(bool))]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent EditFilter {
			get {
				// AbortPrevious is set on every event here, so a new edit request replaces one
				// that is still pending.
				return _editFilter ?? (_editFilter = new ComponentAjaxEvent(this) { AbortPrevious = true });
			}
		}

		/// <span class="langru">
		/// Событие, возникающее при редактировании правой части выражения.
		/// </span>
		[ListenerArgument(1, "filterUId", typeof(string))]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent EditRightExpressionColumn {
			get {
				return _editRightExpressionColumn ?? (_editRightExpressionColumn = 
					new ComponentAjaxEvent(this) { AbortPrevious = true });
			}
		}

		/// <span class="langru">
		/// Событие, возникающее при редактировании правой части выражения с типом "пользовательское условие".
		/// </span>
		[ListenerArgument(1, "filterUId", typeof(string))]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent EditRightExpressionCustomFilter {
			get {
				if (_editrightexpressioncustomfilter == null) {
					_editrightexpressioncustomfilter = new ComponentAjaxEvent(this) { AbortPrevious = true };
					// The getter is re-entered while the field is already set, so there is no
					// recursion. The extra parameter is added only once, when the event is
					// created.
					EditRightExpressionCustomFilter.ExtraParameters.Add(new Parameter("filterUId", "filterUId", ParameterMode.Raw));
				}
				return _editrightexpressioncustomfilter;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Записывает исходную конфигурацию компонента
		/// в указанный объект
		/// <see cref="ClientConfigWriter"/>.
		/// </summary>
		/// <param name="writer">Объект записи исходной конфигурации компонента.</param>
		/// <param name="owner">Объект, формирующий часть конфигурации</param>
		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null)
		{
			base.WriteInitialConfig(writer, owner);
			if (!EditFilter.IsDefault) {
				// The names and their order must match the ListenerArgument attributes.
				EditFilter.ArgumentList.AddRange(new[] { "parentGroupUId", "filterUId", "isAggregated" });
				writer.WriteValue("editfilter",
					new AjaxEventJsonConverter { EventName = "EditFilter" }, EditFilter,
					null, ConfigOwner);
			}
			if (!EditRightExpressionColumn.IsDefault) {
				EditRightExpressionColumn.ArgumentList.AddRange(new[] { "filterUId" });
				writer.WriteValue("editrightexpressioncolumn",
					new AjaxEventJsonConverter { EventName = "EditRightExpressionColumn" },
					EditRightExpressionColumn, null, ConfigOwner);
			}
			// Client event names are the lowercased property names.
			if (!EditRightExpressionCustomFilter.IsDefault) {
				EditRightExpressionCustomFilter.ArgumentList.AddRange(new[] { "filterUId" });
				writer.WriteValue("editrightexpressioncustomfilter",
					new AjaxEventJsonConverter { EventName = "EditRightExpressionCustomFilter" },
					EditRightExpressionCustomFilter, null, ConfigOwner);
			}
		}

		#endregion

	}

}
