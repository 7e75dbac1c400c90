namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Web.UI;
	using Norlelia.UI.WebControls.Utilities.Json;
	using Norlelia.UI.WebControls.Utilities.Json.Converters;

	#endregion

	#region Class: Observable

	/// <summary>
	/// Base of the controls whose client object raises events. Before the page writes the
	/// client objects, each observable control gets <see cref="OnBeforeClientInit"/> to add the
	/// scripts and settings it needs; a stand-alone control then registers the script that
	/// creates its client object.
	/// </summary>
	public abstract class Observable : WebControl
	{
		#region Fields: Private

		private Dictionary<string, JFunction> _listeners;

		#endregion

		#region Constructors: Public

		protected Observable() {
		}

		#endregion

		#region Constructors: Protected

		protected Observable(Observable source) : base(source) {
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Gets or sets a value indicating whether the script that creates the client object runs
		/// before the client objects of the other controls are configured.
		/// </summary>
		protected virtual bool IsBeforeClientInitScriptRegistered { get; set; }

		#endregion

		#region Methods: Protected

		/// <summary>
		/// Called before the client object of the control is written.
		/// </summary>
		/// <param name="sender">The control.</param>
		protected virtual void OnBeforeClientInit(Observable sender) {
		}

		protected override void OnPreRender(EventArgs e) {
			base.OnPreRender(e);
			OnBeforeClientInit(this);
			ScriptManager scriptManager = ScriptManager;
			if (scriptManager == null || !Visible || !IsStandAloneControl || IsDesignMode) {
				return;
			}
			string script = GetSafeConstructorByAjax(string.Empty, IsBeforeClientInitScriptRegistered);
			if (IsBeforeClientInitScriptRegistered) {
				scriptManager.RegisterBeforeClientInitScript(script);
			} else {
				scriptManager.AddScript(script);
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Sets the client handler of an event of the client object; the handlers are written into the
		/// client configuration as its listeners.
		/// </summary>
		/// <param name="eventName">Name of the client event.</param>
		/// <param name="handler">The handler.</param>
		public void On(string eventName, JFunction handler) {
			if (_listeners == null) {
				_listeners = new Dictionary<string, JFunction>();
			}
			_listeners[eventName] = handler;
		}

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			if (_listeners == null || _listeners.Count == 0) {
				return;
			}
			var rawConverter = new RawStringJsonConverter();
			writer.WriteStartObject("listeners");
			foreach (KeyValuePair<string, JFunction> listener in _listeners) {
				writer.WriteValue(listener.Key, rawConverter, listener.Value.ToString());
			}
			writer.WriteFinishObject();
		}

		#endregion
	}

	#endregion
}
