namespace Norlelia.UI.WebControls
{
	#region Interface: IContent

	/// <summary>
	/// A container whose content is partly held in its inner property items; the page designer and the code
	/// generators leave those items out when they count its ordinary child controls.
	/// </summary>
	public interface IContent
	{
		/// <summary>
		/// Whether the designer adds a body to the content when it creates it.
		/// </summary>
		bool AllowAddBody { get; set; }
	}

	#endregion
}
