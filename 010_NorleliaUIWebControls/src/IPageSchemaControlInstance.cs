namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System.Collections.ObjectModel;

	#endregion

	#region Interface: IPageSchemaControlInstance

	/// <summary>
	/// An instance of a control type of a page schema: a control or a control item.
	/// </summary>
	public interface IPageSchemaControlInstance
	{
		/// <summary>
		/// Gets a value indicating whether the instance has a visual representation.
		/// </summary>
		bool IsVisibleControl { get; }

		/// <summary>
		/// Gets the names of the properties the caption of the instance depends on.
		/// </summary>
		Collection<string> CaptionDependences { get; }
	}

	#endregion
}
