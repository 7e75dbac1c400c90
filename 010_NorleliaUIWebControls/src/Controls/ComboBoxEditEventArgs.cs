namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Collections.Generic;
	using System.Collections.ObjectModel;

	#endregion

	#region Class: ComboBoxEditEventArgs

	/// <summary>
	/// Data of the event in which the handlers of a combo box give the filters of its list.
	/// </summary>
	public class ComboBoxEditEventArgs : EventArgs
	{
		#region Fields: Private

		private readonly Collection<Dictionary<string, object>> _filters = new Collection<Dictionary<string, object>>();

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets the filters: one dictionary a filter, by the names the client reads.
		/// </summary>
		public Collection<Dictionary<string, object>> Filters {
			get {
				return _filters;
			}
		}

		#endregion
	}

	#endregion
}
