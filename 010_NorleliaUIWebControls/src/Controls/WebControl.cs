namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.ObjectModel;
	using System.ComponentModel;
	using System.Web;
	using System.Web.UI;
	using Norlelia.Core;
	using Norlelia.UI.WebControls.Utilities;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: WebControl

	/// <summary>
	/// Base of the web controls that have a client-side object: a page control that writes its
	/// client configuration and whose constructor script the page runs on the client.
	/// </summary>
	public abstract class WebControl : PageControl, IManualConfigSerialization, IPageSchemaControlInstance
	{
		#region Fields: Private

		private IManualConfigSerialization _configOwner;
		private ScriptManager _scriptManager;
		private UserConnection _userConnection;
		private Collection<ConfigItem> _customConfig;
		private Collection<string> _stringLists;
		private static readonly Collection<string> _captionDependences = new Collection<string> { "Name" };

		#endregion

		#region Constructors: Public

		protected WebControl() {
			AllowCallbackScriptMonitoring = true;
		}

		#endregion

		#region Constructors: Protected

		protected WebControl(WebControl source) : base(source) {
			AllowCallbackScriptMonitoring = source.AllowCallbackScriptMonitoring;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Gets the object the client configuration is written for: the owner given to
		/// <see cref="WriteInitialConfig"/>, else the control itself.
		/// </summary>
		protected IManualConfigSerialization ConfigOwner {
			get {
				return _configOwner ?? this;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the extra values written into the client configuration as they are.
		/// </summary>
		[Browsable(false)]
		public Collection<ConfigItem> CustomConfig {
			get {
				return _customConfig ?? (_customConfig = new Collection<ConfigItem>());
			}
		}

		/// <summary>
		/// Gets the names of the resource managers whose strings the client object uses.
		/// </summary>
		[Browsable(false)]
		public Collection<string> StringLists {
			get {
				return _stringLists ?? (_stringLists = new Collection<string>());
			}
		}

		/// <summary>
		/// Gets the name of the client type of the control (its xtype).
		/// </summary>
		[Browsable(false)]
		public virtual string XTypeName {
			get {
				return GetType().Name.ToLowerInvariant();
			}
		}

		/// <summary>
		/// Gets the connection of the current user: the page's, else the one kept in the session.
		/// </summary>
		[Browsable(false)]
		public UserConnection UserConnection {
			get {
				if (_userConnection == null) {
					var page = Page as Norlelia.UI.WebControls.Page;
					if (page != null) {
						_userConnection = page.UserConnection;
					} else if (HttpContext.Current != null && HttpContext.Current.Session != null) {
						_userConnection = HttpContext.Current.Session["UserConnection"] as UserConnection;
					}
				}
				return _userConnection;
			}
		}

		/// <summary>
		/// Gets the script manager of the page.
		/// </summary>
		[Browsable(false)]
		public ScriptManager ScriptManager {
			get {
				if (_scriptManager == null) {
					_scriptManager = ScriptManager.GetCurrent(Page);
				}
				return _scriptManager;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the setters of the control add client scripts
		/// during an AJAX request, so that the client object follows the server's changes.
		/// </summary>
		[Browsable(false)]
		[DefaultValue(true)]
		public bool AllowCallbackScriptMonitoring { get; set; }

		/// <summary>
		/// Gets a value indicating whether the client object of the control is created on its own
		/// and not as an item of its parent's client object.
		/// </summary>
		[Browsable(false)]
		public virtual bool IsStandAloneControl {
			get {
				return !(Parent is WebControl);
			}
		}

		/// <summary>
		/// Gets the names of the properties the caption shown for the control in the designer
		/// depends on.
		/// </summary>
		[Browsable(false)]
		public virtual Collection<string> CaptionDependences {
			get {
				return _captionDependences;
			}
		}

		/// <summary>
		/// Gets the ID of the element the client object of the control is rendered into.
		/// </summary>
		[Browsable(false)]
		public virtual string ContainerId => ClientID + "_Container";

		/// <summary>
		/// Gets a value indicating whether the control has a visual representation.
		/// </summary>
		[Browsable(false)]
		public virtual bool IsVisibleControl {
			get {
				return true;
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Adds a client script built from a format string; nothing when the page has no script
		/// manager.
		/// </summary>
		public void AddScript(string format, params object[] args) {
			ScriptManager?.AddScript(format, args);
		}

		/// <summary>
		/// Writes the client configuration of the control.
		/// </summary>
		/// <param name="writer">Writer of the configuration.</param>
		/// <param name="owner">Object the configuration is written for.</param>
		public virtual void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			_configOwner = owner;
			writer.WriteValue("id", ClientID, string.Empty);
			writer.WriteValue("xtype", XTypeName, string.Empty);
			if (_customConfig != null) {
				var rawConverter = new RawStringJsonConverter();
				foreach (ConfigItem item in _customConfig) {
					writer.WriteValue(item.Name, rawConverter, item.Value);
				}
			}
		}

		/// <summary>
		/// Returns the script expression that creates the client object of the control.
		/// </summary>
		/// <param name="isAjax">True when the object is created in the response of an AJAX request.</param>
		public virtual string GenerateControlScript(bool isAjax) {
			InstanceOfAttribute instanceOf = ExtendedJsonConverter.GetInstanceOfAttribute(GetType());
			string className = instanceOf != null && !string.IsNullOrEmpty(instanceOf.ClassName)
				? instanceOf.ClassName : "Ext.Component";
			return string.Format("new {0}({1})", className, this.GetClientConfig());
		}

		/// <summary>
		/// Returns the script that creates the client object of the control.
		/// </summary>
		public string GetClientConstructor() {
			return GetSafeConstructorByAjax(string.Empty, false);
		}

		/// <summary>
		/// Returns the script that creates the client object of the control.
		/// </summary>
		/// <param name="prefix">Text put before the script.</param>
		/// <param name="isBeforeClientInit">True when the script runs before the other controls
		/// are created (then the object is not rendered into a parent).</param>
		public virtual string GetSafeConstructorByAjax(string prefix, bool isBeforeClientInit) {
			return string.Format("{0}window.{1}={2};", prefix ?? string.Empty, ClientID,
				GenerateControlScript(true));
		}

		/// <summary>
		/// Adds the control of a page schema as a child of this control.
		/// </summary>
		/// <returns>The added child; null when the control takes no children.</returns>
		public virtual IPageSchemaControlInstance AddChildControl(PageControl control, Norlelia.UI.WebControls.Page page) {
			Controls.Add(control);
			return control as IPageSchemaControlInstance;
		}

		#endregion
	}

	#endregion
}
