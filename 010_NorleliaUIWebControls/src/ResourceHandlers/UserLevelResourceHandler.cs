namespace Norlelia.UI.WebControls.ResourceHandlers
{
	using Norlelia.UI.WebControls.Controls;
	using System.Web;
	using System.Web.SessionState;
	using Core;

	/// <summary>
	/// The HTTP handler that processes HTTP handler requests with the defined <see cref="Norlelia.Core.UserLevelResource"/>.
	/// </summary>
	public class UserLevelResourceHandler : ResourceHandlerBase, IHttpAsyncHandler, IReadOnlySessionState
	{

		/// <summary>
		/// <see cref="ResourceHandlerBase.UserConnection"/>
		/// </summary>
		public override UserConnection UserConnection {
			get {
				// Without a current request or session, no user connection is available and null
				// is returned.
				if ((HttpContext.Current != null) && (HttpContext.Current.Session != null)) {
					return (UserConnection)HttpContext.Current.Session["UserConnection"];
				}
				return null;
			}
		}
	}
}
