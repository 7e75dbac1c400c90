namespace Norlelia.UI.WebControls.Utilities
{
	#region Using Directives

	using System;
	using System.Web.UI;

	#endregion

	#region Class: ControlExtensions

	/// <summary>
	/// Type checks of controls.
	/// </summary>
	public static class ControlExtensions
	{
		#region Methods: Public

		/// <summary>
		/// Returns true when the control is of the type: exactly that type when
		/// <paramref name="shallow"/> is set, that type or a type derived from it otherwise.
		/// </summary>
		public static bool IsTypeOf(this Control control, Type type, bool shallow) {
			if (control == null || type == null) {
				return false;
			}
			return shallow ? control.GetType() == type : type.IsInstanceOfType(control);
		}

		#endregion
	}

	#endregion
}
