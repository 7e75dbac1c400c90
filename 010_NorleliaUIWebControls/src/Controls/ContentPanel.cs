/*
 * A panel type that adds no members; its protected constructor passes a source panel on to the
 * base copy constructor.
 */
namespace Norlelia.UI.WebControls.Controls
{
	#region Using Directives

	using System;
	using System.Web.UI;

	#endregion

	#region Class: ContentPanel

	/// <summary>
	/// 
	/// </summary>
	public class ContentPanel : Panel
	{
		#region Constructors: Public

		public ContentPanel() {
		}

		#endregion

		#region Constructors: Protected

		protected ContentPanel(ContentPanel source) : base(source) {
		}

		#endregion
	}

	#endregion
}
