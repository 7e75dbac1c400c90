namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.ComponentModel;
	using System.Web.UI;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	/// <span class="langru">Событийно-ориентированный программный интерфейс контейнера.</span>
	/// <span class="langen">Represents event-driven programming interface for container.</span>
	[DesignModeEvent(Group = "Action", Name = "Collapse", Position = 4,
		UsageType = DesignModeUsageType.Both, MetaPropertyName = "GB1")]
	[DesignModeEvent(Group = "Action", Name = "Expand", Position = 5,
		UsageType = DesignModeUsageType.Both, MetaPropertyName = "GB2")]
	public class ContainerAjaxEvents : LayoutControlAjaxEvents
	{

		#region Constants

		/// <summary>
		/// Metadata keys that must match the MetaPropertyName values in the class attributes; only
		/// Collapse and Expand are persisted by this class.
		/// </summary>
		private const string CollapsePropertyName = "GB1";
		private const string ExpandPropertyName = "GB2";

		#endregion

		#region Fields

		private ComponentAjaxEvent _add;
		private ComponentAjaxEvent _afterLayout;
		private ComponentAjaxEvent _beforeAdd;
		private ComponentAjaxEvent _beforeRemove;
		private ComponentAjaxEvent _remove;
		private ComponentAjaxEvent _beforeCollapse;
		private ComponentAjaxEvent _beforeExpand;
		private ComponentAjaxEvent _collapse;
		private ComponentAjaxEvent _expand;

		#endregion

		#region Constructors: Public

		/// <summary>
		/// Инициализирует новый экземпляр класса
		/// </summary>
		public ContainerAjaxEvents(WebControl parentControl)
			: base(parentControl)
		{
		}

		/// <summary>
		/// Creates new instance of the <see cref="ContainerAjaxEvents"/>
		/// class as a clone of <paramref name="source"/>.
		/// </summary>
		/// <param name="source">Source of clonning.</param>
		public ContainerAjaxEvents(ContainerAjaxEvents source) : base(source)
		{
			// Only Collapse and Expand are cloned; the other events are not copied and start empty
			// in the clone. Each copy is re-parented to the clone.
			if (source._collapse != null) {
				_collapse = new ComponentAjaxEvent(source.Collapse);
				_collapse.ParentAjaxEvents = this;
			}
			if (source._expand != null) {
				_expand = new ComponentAjaxEvent(source.Expand);
				_expand.ParentAjaxEvents = this;
			}
		}

		#endregion

		#region Properties: Public, Design time, Server-side

		/// <span class="langru">Событие, возникающее после добавления или вставки любого компонента в контейнер.</span>
		/// <span class="langen">Fires after any Component is added or inserted into the contentContainer.</span>
		[Description("Fires after any Component is added or inserted into the contentContainer.")]
		[ListenerArgument(0, "el", typeof(Container), "this")]
		[ListenerArgument(1, "component", typeof(Component), "The component that was added")]
		[ListenerArgument(2, "index", typeof(int), "The index at which the component was added to the container's items collection")]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent Add
		{
			get {
				// Created lazily; an untouched event stays default and is left out of the client
				// config.
				if (_add == null) {
					_add = new ComponentAjaxEvent(this);
				}
				return _add;
			}
		}

		/// <span class="langru">Событие, возникающее при размещении контейнера компонованием.</span>
		/// <span class="langen">Fires when the components in this contentContainer are arranged by the associated layout manager.</span>
		[Description("Fires when the components in this contentContainer are arranged by the associated layout manager.")]
		[ListenerArgument(0, "el", typeof(Container), "this")]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent AfterLayout
		{
			get {
				if (_afterLayout == null) {
					_afterLayout = new ComponentAjaxEvent(this);
				}
				return _afterLayout;
			}
		}

		/// <span class="langru">Событие, возникающее до того, как в контейнер будет добавлен или вставлен любой компонент.</span>
		/// <span class="langen">Fires before any Component is added or inserted into the contentContainer.</span>
		[Description("Fires before any Component is added or inserted into the contentContainer. A handler can return false to cancel the add.")]
		[ListenerArgument(0, "el", typeof(Container), "this")]
		[ListenerArgument(1, "component", typeof(Component), "The component that was added")]
		[ListenerArgument(2, "index", typeof(int), "The index at which the component was added to the container's items collection")]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent BeforeAdd
		{
			get {
				if (_beforeAdd == null) {
					_beforeAdd = new ComponentAjaxEvent(this);
				}
				return _beforeAdd;
			}
		}

		/// <span class="langru">Событие, возникающее до того, как из контейнера будет удален любой компонент.</span>
		/// <span class="langen">Fires before any Component is removed from the contentContainer.</span>
		[Description("Fires before any Component is removed from the contentContainer. A handler can return false to cancel the remove.")]
		[ListenerArgument(0, "el", typeof(Container), "this")]
		[ListenerArgument(1, "component", typeof(Component), "The component being removed")]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent BeforeRemove
		{
			get {
				if (_beforeRemove == null) {
					_beforeRemove = new ComponentAjaxEvent(this);
				}
				return _beforeRemove;
			}
		}

		/// <span class="langru">Событие, возникающее после удаления любого компонента из контейнера.</span>
		/// <span class="langen">Fires after any Component is removed from the contentContainer.</span>
		[Description("Fires after any Component is removed from the contentContainer.")]
		[ListenerArgument(0, "el", typeof(Container), "this")]
		[ListenerArgument(1, "component", typeof(Component), "The component that was removed")]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent Remove
		{
			get {
				if (_remove == null) {
					_remove = new ComponentAjaxEvent(this);
				}
				return _remove;
			}
		}

		/// <span class="langru">Событие, возникающее до того, как контент контейнера будет свернут.
		/// Возвращаемое значение, равное false, отменит сворачивание.</span>
		/// <span class="langen">Fires before the contentContainer is collapsed.
		/// Return false to cancel the collapse.</span>
		[ListenerArgument(0, "el", typeof(Container))]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent BeforeCollapse
		{
			get {
				if (_beforeCollapse == null) {
					_beforeCollapse = new ComponentAjaxEvent(this);
				}
				return _beforeCollapse;
			}
		}

		/// <span class="langru">Событие, возникающее до того, как контент контейнера будет развернут. Возвращаемое значение, равное false, 
		/// отменит разворачивание контента.</span>
		/// <span class="langen">Fires before the contentContainer is expanded.
		/// Return false to cancel the expand.</span>
		[ListenerArgument(0, "el", typeof(Container))]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent BeforeExpand
		{
			get {
				if (_beforeExpand == null) {
					_beforeExpand = new ComponentAjaxEvent(this);
				}
				return _beforeExpand;
			}
		}

		/// <span class="langru">Событие, возникающее после сворачивания контента контейнера.</span>
		/// <span class="langen">Fires after the contentContainer is collapsed.</span>
		[ListenerArgument(0, "el", typeof(Container))]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent Collapse
		{
			get {
				if (_collapse == null) {
					_collapse = new ComponentAjaxEvent(this);
				}
				return _collapse;
			}
		}

		/// <span class="langru">Событие, возникающее после разворачивания контента контейнера.</span>
		/// <span class="langen">Fires after the contentContainer is expanded.</span>
		[ListenerArgument(0, "el", typeof(Container))]
		[NotifyParentProperty(true), PersistenceMode(PersistenceMode.InnerProperty)]
		[TypeConverter(typeof(ExpandableObjectConverter))]
		public virtual ComponentAjaxEvent Expand
		{
			get {
				if (_expand == null) {
					_expand = new ComponentAjaxEvent(this);
				}
				return _expand;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Обрабатывает значения метаданных
		/// </summary>
		/// 
		/// <param name="reader">Объект, представляющий читатель данных, возвращаемых источником данных.</param>
		protected override void ApplyMetaDataValue(Norlelia.Common.DataReader reader)
		{
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case CollapsePropertyName:
					reader.ReadInto();
					Collapse.ReadMetaData(reader);
					reader.ReadOut();
					break;
				case ExpandPropertyName:
					reader.ReadInto();
					Expand.ReadMetaData(reader);
					reader.ReadOut();
					break;
				default:
					break;
			}
		}

		/// <summary>
		/// Выполняет окончательное применение метаданных
		/// </summary>
		protected override void CompleteApplyingMetaDataValues()
		{
			// Objects loaded from metadata are re-parented here, after all values are read. The
			// base method is not called.
			if (_collapse != null) {
				_collapse.ParentAjaxEvents = this;
			}
			if (_expand != null) {
				_expand.ParentAjaxEvents = this;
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
			// The argument names must match the ListenerArgument declarations and their order.
			if (!Add.IsDefault) {
				// "index" is the position of the component in the container's items collection.
				Add.ArgumentList.AddRange(new[] { "el", "component", "index" });
				writer.WriteValue("add",
					new AjaxEventJsonConverter { EventName = "Add" }, Add, null, ConfigOwner);
			}
			if (!AfterLayout.IsDefault) {
				AfterLayout.ArgumentList.AddRange(new[] { "el" });
				writer.WriteValue("afterlayout",
					new AjaxEventJsonConverter { EventName = "AfterLayout" }, AfterLayout, null, ConfigOwner);
			}
			if (!BeforeAdd.IsDefault) {
				BeforeAdd.ArgumentList.AddRange(new[] { "el", "component", "index" });
				writer.WriteValue("beforeadd",
					new AjaxEventJsonConverter { EventName = "BeforeAdd" }, BeforeAdd, null, ConfigOwner);
			}
			if (!BeforeRemove.IsDefault) {
				BeforeRemove.ArgumentList.AddRange(new[] { "el", "component" });
				writer.WriteValue("beforeremove",
					new AjaxEventJsonConverter { EventName = "BeforeRemove" }, BeforeRemove, null, ConfigOwner);
			}
			if (!Remove.IsDefault) {
				Remove.ArgumentList.AddRange(new[] { "el", "component" });
				writer.WriteValue("remove",
					new AjaxEventJsonConverter { EventName = "Remove" }, Remove, null, ConfigOwner);
			}
			if (!BeforeCollapse.IsDefault) {
				BeforeCollapse.ArgumentList.AddRange(new[] { "el" });
				writer.WriteValue("beforecollapse",
					new AjaxEventJsonConverter { EventName = "BeforeCollapse" }, BeforeCollapse, null, ConfigOwner);
			}
			if (!BeforeExpand.IsDefault) {
				BeforeExpand.ArgumentList.AddRange(new[] { "el" });
				writer.WriteValue("beforeexpand",
					new AjaxEventJsonConverter { EventName = "BeforeExpand" }, BeforeExpand, null, ConfigOwner);
			}
			if (!Collapse.IsDefault) {
				Collapse.ArgumentList.AddRange(new[] { "el" });
				writer.WriteValue("collapse",
					new AjaxEventJsonConverter { EventName = "Collapse" }, Collapse, null, ConfigOwner);
			}
			if (!Expand.IsDefault) {
				Expand.ArgumentList.AddRange(new[] { "el" });
				writer.WriteValue("expand",
					new AjaxEventJsonConverter { EventName = "Expand" }, Expand, null, ConfigOwner);
			}
		}

		/// <summary>
		/// Creates new instance of the <see cref="ContainerAjaxEvents"/>
		/// class as a clone of this instance.
		/// </summary>
		/// <returns>Created clone.</returns>
		public override object Clone()
		{
			// Only Collapse and Expand carry over; see the copy constructor.
			return new ContainerAjaxEvents(this);
		}

		/// <summary>
		/// Добавляет информацию к объекту <see cref="DataWriter" /> о компоненте, которая будет записана в хранилище (например, в вид).
		/// </summary>
		/// <param name="writer">Объект для записи информации.</param>
		public override void WriteMetaData(Norlelia.Common.DataWriter writer)
		{
			base.WriteMetaData(writer);
			// Reads the fields rather than the getters, so events that were never touched are not
			// created or saved.
			if (_collapse != null) {
				writer.WriteStartObject(CollapsePropertyName);
				_collapse.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
			if (_expand != null) {
				writer.WriteStartObject(ExpandPropertyName);
				_expand.WriteMetaData(writer);
				writer.WriteFinishObject();
			}
		}

		#endregion

	}

}
