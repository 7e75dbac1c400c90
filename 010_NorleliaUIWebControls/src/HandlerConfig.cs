/*
 * Holds the client-side options for one event handler (execution scope, delegate selector, event
 * stopping, delay, buffering and single firing) plus a dictionary of custom arguments. The options
 * are emitted through WriteInitialConfig, which the writer calls as part of
 * IManualConfigSerialization. ToJsonString takes the config built by
 * ControlUtilities.GetClientConfig and merges Args into it only when Args has entries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.UI.WebControls.Utilities;
using Norlelia.UI.WebControls.Utilities.Json;

namespace Norlelia.UI.WebControls
{
	#region Class: HandlerConfig

	[ToolboxItem(false)]
	public class HandlerConfig : IManualConfigSerialization
	{

		#region Constructors: Public

		/// <summary>
		/// Scope and Delegate start at the same values their DefaultValue attributes declare. Args
		/// is created once here and has a private setter, so callers add entries to this dictionary
		/// instead of replacing it.
		/// </summary>
		public HandlerConfig() {
			Delegate = string.Empty;
			Scope = "this";
			Args = new Dictionary<string, object>();
		}

		#endregion

		#region Properties: Public

		[DefaultValue("this")]
		[Description("The scope in which to execute the handler function. The handler function's 'this' context.")]
		[NotifyParentProperty(true)]
		public string Scope {
			get;
			set;
		}

		[DefaultValue("")]
		[Description("A simple selector to filter the target or look for a descendant of the target")]
		[NotifyParentProperty(true)]
		public string Delegate {
			get;
			set;
		}

		[DefaultValue(false)]
		[Description("True to stop the event. That is stop propagation, and prevent the default action.")]
		[NotifyParentProperty(true)]
		public bool StopEvent {
			get;
			set;
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Description("True to prevent the default action.")]
		public bool PreventDefault {
			get;
			set;
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Description("True to prevent event propagation.")]
		public bool StopPropagation {
			get;
			set;
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Description("False to pass a browser event to the handler function instead of an Ext.EventObject.")]
		public bool Normalized {
			get;
			set;
		}

		[DefaultValue(0)]
		[NotifyParentProperty(true)]
		[Description("The number of milliseconds to delay the invocation of the handler after the event fires.")]
		public int Delay {
			get;
			set;
		}

		[DefaultValue(false)]
		[NotifyParentProperty(true)]
		[Description("True to add a handler to handle just the next firing of the event,and then remove itself.")]
		public bool Single {
			get;
			set;
		}

		[DefaultValue(0)]
		[NotifyParentProperty(true)]
		[Description("Causes the handler to be scheduled to run in an Ext.util.DelayedTask delayed by the specified " +
			"number of milliseconds. If the event fires again within that time, the original handler is not invoked, " +
			"but the new handler is scheduled in its place.")]
		public int Buffer {
			get;
			set;
		}

		[NotifyParentProperty(true)]
		[Description("Custom arguments passed to event handler.")]
		public Dictionary<string, object> Args {get; private set;}

		#endregion

		#region Methods: Public

		/// <summary>
		/// With no Args, the standard config is returned unchanged. Otherwise, the serialized Args
		/// are added after it, both without their own braces (and no comma after an empty config), and the
		/// whole is wrapped in one pair of braces.
		/// </summary>
		public virtual string ToJsonString() {
			string config = ControlUtilities.GetClientConfig(this);
			if (Args.Count > 0) {
				// The doubled braces are format escapes for literal braces. For example, a config
				// of {delay:10} plus one Arg yields {delay:10, then that Arg's key and value, then
				// a single closing brace.
				return string.Format("{{{0}{1}}}", config == "{}" ? string.Empty : StringUtilities.Chop(config) + ",",
					StringUtilities.Chop(Json.Serialize(Args)));
			}
			return config;
		}

		#endregion

		#region Methods: IManualConfigSerialization implementation

		/// <summary>
		/// Each option is written with its default value, and these defaults repeat the constructor
		/// and DefaultValue attributes, so a changed default must be updated in all three places.
		/// Args is not written here; only ToJsonString adds it.
		/// </summary>
		public void WriteInitialConfig(ClientConfigWriter writer, IManualConfigSerialization owner = null) {
			writer.WriteValue("scope", Scope, "this");
			writer.WriteValue("delegate", Delegate, string.Empty);
			writer.WriteValue("stopEvent", StopEvent, false);
			writer.WriteValue("preventDefault", PreventDefault, false);
			writer.WriteValue("stopPropagation", StopPropagation, false);
			writer.WriteValue("normalized", Normalized, false);
			writer.WriteValue("delay", Delay, 0);
			writer.WriteValue("single", Single, false);
			writer.WriteValue("buffer", Buffer, 0);
		}

		#endregion
	}
	#endregion
}
