namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Linq;

	#endregion

	#region Class: SimpleItemCollection

	/// <summary>
	/// Named values (the parameters handed to a Silverlight component).
	/// </summary>
	public class SimpleItemCollection : StateManagedCollection<SimpleItem>
	{
		#region Methods: Public

		/// <summary>
		/// Sets the value of the item with the given name; adds the item when there is none.
		/// </summary>
		public void SetItemValue(string name, string value) {
			SimpleItem item = this.FirstOrDefault(i => i.Name == name);
			if (item == null) {
				Add(new SimpleItem {
					Name = name,
					Value = value
				});
			} else {
				item.Value = value;
			}
		}

		#endregion
	}

	#endregion
}
