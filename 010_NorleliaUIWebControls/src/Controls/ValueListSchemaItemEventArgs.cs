namespace Norlelia.UI.WebControls.Controls
{
	#region Class: ValueListSchemaItemEventArgs

	/// <summary>
	/// Data of an event about the item (or the schema itself) selected in the value list schema
	/// designer.
	/// </summary>
	public class ValueListSchemaItemEventArgs : BaseSchemaItemEventArgs
	{
		#region Properties: Public

		/// <summary>
		/// Gets or sets the selected item: an item of the schema or the schema itself.
		/// </summary>
		public object Item { get; set; }

		/// <summary>
		/// Gets or sets a value indicating whether the selected item can be removed.
		/// </summary>
		public bool CanRemoveItem { get; set; }

		#endregion
	}

	#endregion
}
