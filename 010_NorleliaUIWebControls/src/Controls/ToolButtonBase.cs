/*
 * Adds nothing to ButtonBase: both constructors pass straight to the base, and the protected one
 * copies through ButtonBase's copy constructor.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Web.UI;

	#endregion

	#region Class: ToolButtonBase

	/// <summary>
	/// 
	/// </summary>
	public class ToolButtonBase : ButtonBase
	{
		#region Constructors: Public

		public ToolButtonBase() {
		}

		#endregion

		#region Constructors: Protected

		protected ToolButtonBase(ToolButtonBase source) : base(source) {
		}

		#endregion
	}

	#endregion
}
