namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: Component

	/// <summary>
	/// Base of the client components: an observable control whose client object has a CSS
	/// class and may be rendered into a given element.
	/// </summary>
	public abstract class Component : Observable
	{
		#region Fields: Private

		private readonly List<Component> _lazyItems = new List<Component>();

		#endregion

		#region Fields: Protected

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected string _defaultHelpContextId = string.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected string _defaultCls = string.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected string _defaultOverCls = string.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected string _defaultRenderTo = string.Empty;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected string _defaultMargins = string.Empty;

		#endregion

		#region Constructors: Public

		protected Component() {
		}

		#endregion

		#region Constructors: Protected

		protected Component(Component source) : base(source) {
			if (source.Cls != _defaultCls) {
				Cls = source.Cls;
			}
			if (source.OverCls != _defaultOverCls) {
				OverCls = source.OverCls;
			}
			if (source.Margins != _defaultMargins) {
				Margins = source.Margins;
			}
			CancelRenderToParameter = source.CancelRenderToParameter;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Gets the child components written into the client configuration of the component as
		/// its items.
		/// </summary>
		protected List<Component> LazyItems {
			get {
				return _lazyItems;
			}
		}

		#endregion

		#region Properties: Internal

		/// <summary>
		/// Gets a value indicating whether the client object is rendered later, on demand.
		/// </summary>
		internal virtual bool IsDeferredRender {
			get {
				return false;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets a value indicating whether the user can use the component.
		/// </summary>
		[DefaultValue(true)]
		public virtual bool Enabled {
			get {
				object value = ViewState["Enabled"];
				return value == null || (bool)value;
			}
			set {
				ViewState["Enabled"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the identifier of the help topic of the component.
		/// </summary>
		public virtual string HelpContextId {
			get {
				return (string)ViewState["HelpContextId"] ?? _defaultHelpContextId;
			}
			set {
				ViewState["HelpContextId"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the client element of the component is hidden.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool Hidden {
			get {
				object value = ViewState["Hidden"];
				return value != null && (bool)value;
			}
			set {
				ViewState["Hidden"] = value;
			}
		}

		/// <summary>
		/// Gets or sets any text the page keeps with the component (its tag).
		/// </summary>
		[DefaultValue(null)]
		public virtual string Tag {
			get {
				return (string)ViewState["Tag"];
			}
			set {
				ViewState["Tag"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the CSS class of the client element.
		/// </summary>
		[DefaultValue("")]
		public virtual string Cls {
			get {
				return (string)ViewState["Cls"] ?? _defaultCls;
			}
			set {
				ViewState["Cls"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the CSS class the client element gets under the mouse.
		/// </summary>
		[DefaultValue("")]
		public virtual string OverCls {
			get {
				return (string)ViewState["OverCls"] ?? _defaultOverCls;
			}
			set {
				ViewState["OverCls"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the ID of the element the client object is rendered into.
		/// </summary>
		[DefaultValue("")]
		public virtual string RenderTo {
			get {
				return (string)ViewState["RenderTo"] ?? _defaultRenderTo;
			}
			set {
				ViewState["RenderTo"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the margins of the component in its layout ("top right bottom left").
		/// </summary>
		[DefaultValue("")]
		public virtual string Margins {
			get {
				return (string)ViewState["Margins"] ?? _defaultMargins;
			}
			set {
				ViewState["Margins"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the renderTo value is left out of the client
		/// configuration.
		/// </summary>
		[Browsable(false)]
		public bool CancelRenderToParameter { get; set; }

		/// <summary>
		/// Gets the nearest parent that is a component; null when there is none.
		/// </summary>
		[Browsable(false)]
		public Component ParentComponent {
			get {
				Control parent = Parent;
				while (parent != null && !(parent is Component)) {
					parent = parent.Parent;
				}
				return (Component)parent;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Shows the component, and its client object in the response of an AJAX request.
		/// </summary>
		public virtual void Show() {
			Visible = true;
			if (AllowCallbackScriptMonitoring) {
				AddScript("{0}.show();", ClientID);
			}
		}

		/// <summary>
		/// Hides the component, and its client object in the response of an AJAX request.
		/// </summary>
		public virtual void Hide() {
			Visible = false;
			if (AllowCallbackScriptMonitoring) {
				AddScript("{0}.hide();", ClientID);
			}
		}

		/// <summary>
		/// Enables or disables the component; during an AJAX request the client component follows.
		/// </summary>
		public void SetEnabled(bool enabled) {
			Enabled = enabled;
			if (Ext.IsAjaxRequest && AllowCallbackScriptMonitoring) {
				AddScript("{0}.setEnabled({1});", ClientID, enabled ? "true" : "false");
			}
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("cls", Cls, _defaultCls);
			writer.WriteValue("hidden", Hidden || !Visible, false);
			writer.WriteValue("disabled", !Enabled, false);
			writer.WriteValue("helpContextId", HelpContextId, _defaultHelpContextId);
			writer.WriteValue("overCls", OverCls, _defaultOverCls);
			if (!CancelRenderToParameter) {
				writer.WriteValue("renderTo", RenderTo, _defaultRenderTo);
			}
			writer.WriteValue("margins", Margins, _defaultMargins);
			if (_lazyItems.Count > 0) {
				writer.WriteValue("items", new ItemCollectionJsonConverter(), _lazyItems);
			}
		}

		#endregion
	}

	#endregion
}
