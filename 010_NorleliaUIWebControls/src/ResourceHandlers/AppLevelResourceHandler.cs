namespace Norlelia.UI.WebControls.ResourceHandlers
{
	#region Using

	using Norlelia.Core;
	using Norlelia.UI.WebControls.Controls;
	using System.Web;

	#endregion

	#region Class: AppLevelResourceHandler

	/// <summary>
	/// Represents the HTTP handler for working with application-level, web-resources.
	/// </summary>
	public class AppLevelResourceHandler : ResourceHandlerBase, IHttpAsyncHandler
	{
		#region Properties: Public

		/// <summary>
		/// Returns the current <see cref="UserConnection"/> object.
		/// </summary>
		public override UserConnection UserConnection
		{
			// This is always the application's system user connection. It returns null when there
			// is no current context, such as on a worker thread before the context is assigned.
			get
			{
				if (HttpContext.Current == null)
				{
					return null;
				}
				return  ((AppConnection)HttpContext.Current.Application["AppConnection"]).SystemUserConnection;
			}
		}

		#endregion
	}

	#endregion
}
