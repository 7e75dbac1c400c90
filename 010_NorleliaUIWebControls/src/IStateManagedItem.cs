namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System.Web.UI;

	#endregion

	#region Interface: IStateManagedItem

	/// <summary>
	/// An item of a control whose state is kept in the owner control's view state.
	/// </summary>
	public interface IStateManagedItem
	{
		/// <summary>
		/// Gets or sets the control that owns the item.
		/// </summary>
		Control Owner { get; set; }
	}

	#endregion
}
