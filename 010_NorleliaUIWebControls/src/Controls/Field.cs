namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Specialized;
	using System.ComponentModel;
	using System.Diagnostics.CodeAnalysis;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.Common.Json;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: Field

	/// <summary>
	/// Base of the form fields: a layout control whose value the browser posts back under the
	/// field's unique name.
	/// </summary>
	public abstract class Field : LayoutControl, IPostBackDataHandler
	{
		#region Fields: Protected

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected bool _defaultRequired = false;

		[SuppressMessage("Microsoft.Design", "CA1051:DoNotDeclareVisibleInstanceFields")]
		[CLSCompliant(false)]
		protected LocalizableString _defaultEmptyText = LocalizableString.Empty;

		#endregion

		#region Constructors: Public

		protected Field() {
		}

		#endregion

		#region Constructors: Protected

		protected Field(Field source) : base(source) {
			if (source.Required != _defaultRequired) {
				Required = source.Required;
			}
			if (source.EmptyText != _defaultEmptyText) {
				EmptyText = new LocalizableString(source.EmptyText);
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the name under which the browser posts the value of the field.
		/// </summary>
		[Browsable(false)]
		public string UniqueName {
			get {
				return UniqueID;
			}
		}

		/// <summary>
		/// Gets or sets the ID of the data source control the field takes its items or value from.
		/// </summary>
		[DefaultValue("")]
		public virtual string DataSource {
			get {
				return (string)ViewState["DataSource"] ?? string.Empty;
			}
			set {
				ViewState["DataSource"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the text the empty field shows; it is not a value.
		/// </summary>
		public virtual LocalizableString EmptyText {
			get {
				return (LocalizableString)ViewState["EmptyText"] ?? _defaultEmptyText;
			}
			set {
				ViewState["EmptyText"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the field must be filled in.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool Required {
			get {
				object value = ViewState["Required"];
				return value == null ? _defaultRequired : (bool)value;
			}
			set {
				ViewState["Required"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether a change of the field posts the page back at once.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool AutoPostBack {
			get {
				object value = ViewState["AutoPostBack"];
				return value != null && (bool)value;
			}
			set {
				ViewState["AutoPostBack"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the value of the field.
		/// </summary>
		[Browsable(false)]
		public virtual object Value {
			get {
				return ViewState["Value"];
			}
			set {
				ViewState["Value"] = value;
			}
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Gets the client script that posts the page back to this field.
		/// </summary>
		protected string PostBackFunction {
			get {
				return Page == null ? string.Empty : Page.ClientScript.GetPostBackEventReference(this, string.Empty);
			}
		}

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Reads the value the browser posted; returns true when the value changed.
		/// </summary>
		protected virtual bool LoadPostData(string postDataKey, NameValueCollection postCollection) {
			return false;
		}

		/// <summary>
		/// Called after <see cref="LoadPostData"/> returned true.
		/// </summary>
		protected virtual void RaisePostDataChangedEvent() {
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Sets the value of the client object of the field in the response of an AJAX request.
		/// </summary>
		/// <param name="value">Value.</param>
		public virtual void SetValue(object value) {
			if (ScriptManager != null) {
				ScriptManager.AddScript("{0}.setValue({1});", ClientID, Json.Serialize(value));
			}
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("name", UniqueName, string.Empty);
			writer.WriteValue("emptyText", EmptyText, _defaultEmptyText);
			writer.WriteValue("required", Required, _defaultRequired);
		}

		bool IPostBackDataHandler.LoadPostData(string postDataKey, NameValueCollection postCollection) {
			return LoadPostData(postDataKey, postCollection);
		}

		void IPostBackDataHandler.RaisePostDataChangedEvent() {
			RaisePostDataChangedEvent();
		}

		#endregion
	}

	#endregion
}
