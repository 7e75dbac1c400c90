namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: BaseEdit

	/// <summary>
	/// Base of the edit controls: a field with a text the user edits.
	/// </summary>
	public abstract class BaseEdit : Field
	{
		#region Fields: Private

		private ToolButtonCollection _tools;

		#endregion

		#region Constructors: Public

		protected BaseEdit() {
		}

		#endregion

		#region Constructors: Protected

		protected BaseEdit(BaseEdit source) : base(source) {
			if (source.SelectOnFocus) {
				SelectOnFocus = true;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the text of the edit.
		/// </summary>
		[DefaultValue("")]
		public virtual string Text {
			get {
				return (string)ViewState["Text"] ?? string.Empty;
			}
			set {
				ViewState["Text"] = value;
			}
		}

		/// <summary>
		/// Gets or sets the text that means an empty value.
		/// </summary>
		[DefaultValue("")]
		public virtual string BlankText {
			get {
				return (string)ViewState["BlankText"] ?? string.Empty;
			}
			set {
				ViewState["BlankText"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the text is selected when the edit gets the focus.
		/// </summary>
		[DefaultValue(false)]
		public virtual bool SelectOnFocus {
			get {
				object value = ViewState["SelectOnFocus"];
				return value != null && (bool)value;
			}
			set {
				ViewState["SelectOnFocus"] = value;
			}
		}

		/// <summary>
		/// Gets the tool buttons shown beside the edit.
		/// </summary>
		[Browsable(false)]
		public virtual ToolButtonCollection Tools {
			get {
				return _tools ?? (_tools = new ToolButtonCollection());
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Empties the edit.
		/// </summary>
		public virtual void Clear() {
			Text = string.Empty;
			Value = null;
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("value", Text, string.Empty);
			writer.WriteValue("selectOnFocus", SelectOnFocus, false);
		}

		#endregion
	}

	#endregion
}
