namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: Container

	/// <summary>
	/// Base of the layout controls that hold child components. The items are child controls of
	/// the container and, in <see cref="Component.LazyItems"/>, the components written into
	/// the container's "items" client configuration.
	/// </summary>
	[ParseChildren(true, "Items")]
	public abstract class Container : LayoutControl, IContainerControl, IPostBackDataHandler
	{
		#region Fields: Private

		private ItemsCollection<Component> _items;

		#endregion

		#region Fields: Protected

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected bool _defaultCollapsible = false;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected bool _defaultCollapsed = false;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected bool _defaultHasSplitter = false;

		#endregion

		#region Constructors: Public

		protected Container() {
		}

		#endregion

		#region Constructors: Protected

		protected Container(Container source) : base(source) {
			if (source.Collapsible != _defaultCollapsible) {
				Collapsible = source.Collapsible;
			}
			if (source.Collapsed != _defaultCollapsed) {
				Collapsed = source.Collapsed;
			}
			if (source.HasSplitter != _defaultHasSplitter) {
				HasSplitter = source.HasSplitter;
			}
			if (source.AutoHeight) {
				AutoHeight = true;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets a value indicating whether the region of the container has a splitter.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool HasSplitter {
			get {
				object value = ViewState["HasSplitter"];
				return value == null ? _defaultHasSplitter : (bool)value;
			}
			set {
				ViewState["HasSplitter"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the container takes the height of its content.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool AutoHeight {
			get {
				object value = ViewState["AutoHeight"];
				return value != null && (bool)value;
			}
			set {
				ViewState["AutoHeight"] = value;
			}
		}

		/// <summary>
		/// Gets the items of the container.
		/// </summary>
		[PersistenceMode(PersistenceMode.InnerDefaultProperty)]
		public virtual ItemsCollection<Component> Items {
			get {
				if (_items == null) {
					_items = new ItemsCollection<Component>();
					_items.AfterItemAdd += AfterItemAdd;
					_items.AfterItemInsert += AfterItemInsert;
					_items.AfterItemRemove += AfterItemRemove;
					_items.SingleItemMode = SingleItemMode;
				}
				return _items;
			}
		}

		public override bool IsContainer => true;

		[DefaultValue(false)]
		public virtual bool Collapsible {
			get {
				object value = ViewState["Collapsible"];
				return value == null ? _defaultCollapsible : (bool)value;
			}
			set {
				ViewState["Collapsible"] = value;
			}
		}

		[DefaultValue(false)]
		public virtual bool Collapsed {
			get {
				object value = ViewState["Collapsed"];
				return value == null ? _defaultCollapsed : (bool)value;
			}
			set {
				ViewState["Collapsed"] = value;
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Makes an added item a child control of the container and one of its client items.
		/// </summary>
		protected virtual void AfterItemAdd(Component item) {
			if (!Controls.Contains(item)) {
				Controls.Add(item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Add(item);
			}
		}

		/// <summary>
		/// Makes an inserted item a child control of the container and one of its client items,
		/// at the same index.
		/// </summary>
		protected virtual void AfterItemInsert(int index, Component item) {
			if (!Controls.Contains(item)) {
				Controls.AddAt(Math.Min(index, Controls.Count), item);
			}
			if (!LazyItems.Contains(item)) {
				LazyItems.Insert(Math.Min(index, LazyItems.Count), item);
			}
		}

		/// <summary>
		/// Removes a removed item from the child controls and from the client items.
		/// </summary>
		protected virtual void AfterItemRemove(Component item) {
			LazyItems.Remove(item);
			if (Controls.Contains(item)) {
				Controls.Remove(item);
			}
		}

		/// <summary>
		/// Reads the values the browser posted for the container; returns true when they changed.
		/// The container itself posts nothing.
		/// </summary>
		protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			return false;
		}

		/// <summary>
		/// Called after <see cref="LoadPostData"/> returned true.
		/// </summary>
		protected virtual void RaisePostDataChangedEvent() {
		}

		/// <summary>
		/// Called before rendering for each child web control of the container, so that the container
		/// can register what its children need on the page.
		/// </summary>
		/// <param name="item">The child control.</param>
		protected virtual void SweepControls(WebControl item) {
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			foreach (Control control in Controls) {
				var item = control as WebControl;
				if (item != null) {
					SweepControls(item);
				}
			}
		}

		#endregion

		#region Methods: IPostBackDataHandler

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection) {
			return LoadPostData(postDataKey, postCollection);
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent() {
			RaisePostDataChangedEvent();
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Adds a component to the items of the container.
		/// </summary>
		public void Add(Component item) {
			Items.Add(item);
		}

		public override void AddItem(PageControl pageControl) {
			var component = pageControl as Component;
			if (component != null) {
				Items.Add(component);
			} else {
				Controls.Add(pageControl);
			}
		}

		public override void RemoveItem(PageControl pageControl) {
			var component = pageControl as Component;
			if (component != null && Items.Contains(component)) {
				Items.Remove(component);
			} else {
				Controls.Remove(pageControl);
			}
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("collapsible", Collapsible, _defaultCollapsible);
			writer.WriteValue("collapsed", Collapsed, _defaultCollapsed);
			writer.WriteValue("hasSplitter", HasSplitter, _defaultHasSplitter);
			writer.WriteValue("autoHeight", AutoHeight, false);
		}

		#endregion
	}

	#endregion
}
