namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Reflection;
	using System.Web.UI;
	using Norlelia.Common;
	using Norlelia.UI.WebControls.Utilities.Json;

	#endregion

	#region Class: ComponentAjaxEvents

	/// <summary>
	/// The AJAX events of a component. Derived classes add one <see cref="ComponentAjaxEvent"/>
	/// property an event.
	/// </summary>
	public class ComponentAjaxEvents : StateManagedItem, ICloneable, IManualConfigSerialization
	{
		#region Fields: Private

		private IManualConfigSerialization _configOwner;
		private WebControl _parentControl;

		#endregion

		#region Constructors: Public

		public ComponentAjaxEvents(WebControl parentControl) {
			ParentControl = parentControl;
		}

		public ComponentAjaxEvents(ComponentAjaxEvents source) {
			_parentControl = source._parentControl;
			_configOwner = source._configOwner;
		}

		#endregion

		#region Properties: Protected

		/// <summary>
		/// Gets the object the client configuration of the events is written for: the one given
		/// to <see cref="WriteInitialConfig"/>, else the parent control.
		/// </summary>
		protected IManualConfigSerialization ConfigOwner {
			get {
				return _configOwner ?? ParentControl;
			}
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets or sets the control the events belong to.
		/// </summary>
		[Browsable(false)]
		public WebControl ParentControl {
			get {
				return _parentControl;
			}
			set {
				_parentControl = value;
				if (value != null) {
					Owner = value;
				}
			}
		}

		/// <summary>
		/// Gets the events of the collection that have been created, with their property names.
		/// </summary>
		[Browsable(false)]
		public IEnumerable<AjaxEventTriplet> AjaxEvents {
			get {
				foreach (PropertyInfo property in GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)) {
					if (!typeof(ComponentAjaxEvent).IsAssignableFrom(property.PropertyType) ||
							property.GetIndexParameters().Length > 0) {
						continue;
					}
					var ajaxEvent = property.GetValue(this, null) as ComponentAjaxEvent;
					if (ajaxEvent != null) {
						yield return new AjaxEventTriplet(property.Name, ajaxEvent, property);
					}
				}
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Sets the control that owns the collection and that is the sender of its events.
		/// </summary>
		/// <param name="owner">Owner control.</param>
		public void InitOwners(Control owner) {
			Owner = owner;
			var webControl = owner as WebControl;
			if (webControl != null) {
				_parentControl = webControl;
			}
		}

		public virtual void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			if (owner != null) {
				_configOwner = owner;
			}
		}

		public virtual object Clone() {
			return new ComponentAjaxEvents(this);
		}

		#endregion
	}

	#endregion
}
