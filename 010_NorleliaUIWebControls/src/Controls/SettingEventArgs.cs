/*
 * Event data carrying changed settings as a name-to-value dictionary.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;

namespace Norlelia.UI.WebControls.Controls
{
	#region	Class: SettingEventArgs

	public class SettingEventArgs : EventArgs
	{
		#region Constructors: Public

		public SettingEventArgs() {
			// Starts empty rather than null, so handlers can add entries at once.
			ChangedSettings = new Dictionary<string, object>();
		}

		#endregion

		#region Properties: Public

		public Dictionary<string, object> ChangedSettings {get; set;}
		#endregion
	}

	#endregion
}
