using System;

namespace Norlelia.UI.WebControls.Controls
{

	#region Class: SelectionChangedEventArgs

	/// <summary>
	/// Предоставляет данные о смене выделенного элемента.
	/// </summary>
	public class SelectionChangedEventArgs : EventArgs
	{

		#region Properties: Public

		/// <summary>
		/// The item that became selected; its type depends on the raising designer.
		/// </summary>
		public object SelectedItem {get; set;}
	
		#endregion
	}

	#endregion
}
