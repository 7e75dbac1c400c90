namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.ComponentModel;
	using Norlelia.Common;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: ComponentAjaxEvent

	/// <summary>
	/// An event of a component that the client raises and that may be handled on the server
	/// (through <see cref="Event"/>) or on the client (through <see cref="OnClientEvent"/>).
	/// </summary>
	public class ComponentAjaxEvent : BaseListener
	{
		#region Constants: Private

		private const string IsProcessEventHandlerPropertyName = "AE1";
		private const string ShowLoadMaskPropertyName = "AE2";
		private const string OnClientEventPropertyName = "AE3";

		#endregion

		#region Fields: Private

		private static readonly object _eventHandler = new object();
		private ParameterCollection _extraParameters;
		private ComponentAjaxEvents _parentAjaxEvents;

		#endregion

		#region Constructors: Public

		public ComponentAjaxEvent(ComponentAjaxEvents parentAjaxEvents) {
			ParentAjaxEvents = parentAjaxEvents;
		}

		public ComponentAjaxEvent(ComponentAjaxEvent source) : base(source) {
			ParentAjaxEvents = source.ParentAjaxEvents;
			IsProcessEventHandler = source.IsProcessEventHandler;
			ShowLoadMask = source.ShowLoadMask;
			AbortPrevious = source.AbortPrevious;
			ViewStateMode = source.ViewStateMode;
			OnClientEvent = source.OnClientEvent;
			if (source._extraParameters != null) {
				foreach (Parameter parameter in source._extraParameters) {
					ExtraParameters.Add(new Parameter(parameter.Name, parameter.Value, parameter.Mode));
				}
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the event collection the event belongs to.
		/// </summary>
		[Browsable(false)]
		public ComponentAjaxEvents ParentAjaxEvents {
			get {
				return _parentAjaxEvents;
			}
			set {
				_parentAjaxEvents = value;
				if (value != null && value.ParentControl != null) {
					Owner = value.ParentControl;
				}
			}
		}

		/// <summary>
		/// Gets the parameters the client sends with the event.
		/// </summary>
		public ParameterCollection ExtraParameters {
			get {
				return _extraParameters ?? (_extraParameters = new ParameterCollection());
			}
		}

		/// <summary>
		/// Gets or sets the client script run when the event fires.
		/// </summary>
		[DefaultValue("")]
		public string OnClientEvent {
			get {
				return (string)ViewState["OnClientEvent"] ?? string.Empty;
			}
			set {
				ViewState["OnClientEvent"] = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether the event is handled by a process.
		/// </summary>
		[DefaultValue(false)]
		public bool IsProcessEventHandler { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the client shows a load mask while the request runs.
		/// </summary>
		[DefaultValue(false)]
		public bool ShowLoadMask { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether a new request of the event aborts the running one.
		/// </summary>
		[DefaultValue(false)]
		public bool AbortPrevious { get; set; }

		/// <summary>
		/// Gets or sets whether the page view state is sent with the request of the event.
		/// </summary>
		[DefaultValue(ViewStateMode.Exclude)]
		public ViewStateMode ViewStateMode { get; set; }

		/// <summary>
		/// Gets a value indicating whether the event has a server handler.
		/// </summary>
		[Browsable(false)]
		public bool HasServerHandler {
			get {
				return Events[_eventHandler] != null;
			}
		}

		/// <summary>
		/// Gets a value indicating whether the event is neither handled on the server nor on the client.
		/// </summary>
		public override bool IsDefault {
			get {
				return !HasServerHandler && !IsProcessEventHandler && string.IsNullOrEmpty(OnClientEvent);
			}
		}

		#endregion

		#region Events: Public

		/// <summary>
		/// Occurs when the client raises the event on the server.
		/// </summary>
		public event AjaxEventHandler Event {
			add {
				Events.AddHandler(_eventHandler, value);
			}
			remove {
				Events.RemoveHandler(_eventHandler, value);
			}
		}

		#endregion

		#region Methods: Internal

		/// <summary>
		/// Raises <see cref="Event"/> with the owner control as sender.
		/// </summary>
		/// <param name="e">Event data.</param>
		internal virtual void OnEvent(AjaxEventArgs e) {
			var handler = (AjaxEventHandler)Events[_eventHandler];
			if (handler != null) {
				handler(Owner, e);
			}
		}

		#endregion

		#region Methods: Protected

		protected override void ApplyMetaDataValue(DataReader reader) {
			base.ApplyMetaDataValue(reader);
			switch (reader.CurrentName) {
				case IsProcessEventHandlerPropertyName:
					IsProcessEventHandler = reader.GetBoolValue();
					break;
				case ShowLoadMaskPropertyName:
					ShowLoadMask = reader.GetBoolValue();
					break;
				case OnClientEventPropertyName:
					OnClientEvent = reader.GetStringValue();
					break;
			}
		}

		#endregion

		#region Methods: Public

		public override void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			base.WriteInitialConfig(writer, owner);
			writer.WriteValue("isServerEvent", HasServerHandler || IsProcessEventHandler, false);
			writer.WriteValue("showLoadMask", ShowLoadMask, false);
			writer.WriteValue("abortPrevious", AbortPrevious, false);
			writer.WriteValueToLower("viewStateMode", ViewStateMode, ViewStateMode.Exclude);
			if (ArgumentList.Count > 0) {
				writer.WriteStartCollection("argumentList");
				foreach (string argument in ArgumentList) {
					writer.WriteValue(argument);
				}
				writer.WriteFinishCollection();
				// The owners add the names before each write, so once written they are dropped.
				ArgumentList.Clear();
			}
			if (_extraParameters != null && _extraParameters.Count > 0) {
				writer.WriteStartCollection("extraParams");
				foreach (Parameter parameter in _extraParameters) {
					writer.WriteStartObject();
					writer.WriteValue("name", parameter.Name, string.Empty);
					writer.WriteValue("value", parameter.Value, string.Empty);
					writer.WriteValueToLower("mode", parameter.Mode, ParameterMode.Value);
					writer.WriteFinishObject();
				}
				writer.WriteFinishCollection();
			}
		}

		public override object Clone() {
			return new ComponentAjaxEvent(this);
		}

		public override void WriteMetaData(DataWriter writer) {
			base.WriteMetaData(writer);
			writer.WriteValue(IsProcessEventHandlerPropertyName, IsProcessEventHandler, false);
			writer.WriteValue(ShowLoadMaskPropertyName, ShowLoadMask, false);
			writer.WriteValue(OnClientEventPropertyName, OnClientEvent, string.Empty);
		}

		#endregion
	}

	#endregion
}
