namespace Norlelia.Nui.ServiceModel.WebService
{
	using ServiceStack.ServiceInterface;
	using System.Web;
	using Norlelia.Core;

	/// <summary>
	/// Base integration service.
	/// Implements basic functional needed to each configuration web service.
	/// </summary>
	public abstract class BaseService : Service
	{
		#region Properties: Protected

		private UserConnection _userConnection;

		/// <summary>
		/// Current session user connection.
		/// </summary>
		protected virtual UserConnection UserConnection
		{
			get
			{
				if (_userConnection == null)
				{
					// Read lazily from the ASP.NET session on first use and cached for this
					// service instance, so later calls never see a session change.
					_userConnection = (UserConnection)HttpContext.Current.Session["UserConnection"];
				}
				return _userConnection;
			}
		}

		#endregion
	}
}
