namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System.Web.UI;
	using Norlelia.UI.WebControls.Utilities;

	#endregion

	#region Class: ControlFindExtensions

	/// <summary>
	/// Finds controls of a given type by their ID.
	/// </summary>
	public static class ControlFindExtensions
	{
		#region Methods: Public

		/// <summary>
		/// Returns the control of the given type and ID among the controls of the source (see
		/// <see cref="ControlUtilities.FindControl{T}(Control, string)"/>); null when there is none.
		/// </summary>
		public static T FindControl<T>(this Control source, string id) where T : Control {
			return ControlUtilities.FindControl<T>(source, id);
		}

		#endregion
	}

	#endregion
}
