/*
 * Event data carrying one profile key string, which starts empty instead of null.
 */
using System;

namespace Norlelia.UI.WebControls
{
	#region Class: ProfileKeyEventArgs
	public class ProfileKeyEventArgs : EventArgs
	{
		#region Constructors
		public ProfileKeyEventArgs() {
			Key = string.Empty;
		}
		#endregion

		#region Properties
		public string Key {get; set;}
		#endregion
	}
	#endregion

}
