namespace Norlelia.UI.WebControls.Controls
{
	#region Interface: IAutoPostBack

	/// <summary>
	/// A control that can post its state back to the server as soon as the user changes it.
	/// </summary>
	public interface IAutoPostBack
	{
		/// <summary>
		/// Gets or sets a value indicating whether a change of the control posts back at once.
		/// </summary>
		bool AutoPostBack { get; set; }
	}

	#endregion
}
