namespace Norlelia.UI.WebControls
{
	#region Interface: IContainerControl

	/// <summary>
	/// Marks a control or a control item that holds child items in the page designer.
	/// </summary>
	public interface IContainerControl
	{
	}

	#endregion
}
