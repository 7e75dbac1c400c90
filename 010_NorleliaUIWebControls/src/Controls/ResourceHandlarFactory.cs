/*
 * Chooses the HTTP handler for a resource request from its query string. A request with a
 * non-empty "sm" parameter, or with "s" equal to "db" in any letter case, goes to the user-level
 * handler, and any other request goes to the app-level one. Each handler is created on first use
 * and kept in a field, so the same instance serves every later request of that kind.
 */
namespace Norlelia.UI.WebControls.Controls
{
	using System;
	using System.IO.Compression;
	using System.Web;
	using Norlelia.UI.WebControls.Utilities;

	/// <summary>
	/// Элемент закэшированных данных.
	/// </summary>
	internal class CacheItem
	{
		public string ResponseType { get; set; }
		public byte[] ResponseContent { get; set; }
	}

	/// <summary>
	/// Фабрика обработчиков запроса.
	/// </summary>
	internal class ResourceHandlerFactory : IHttpHandlerFactory
	{
		#region Fields : Private

		private Norlelia.UI.WebControls.ResourceHandlers.UserLevelResourceHandler _userLevelResourceHandler;
		private Norlelia.UI.WebControls.ResourceHandlers.AppLevelResourceHandler _appLevelResourceHandler;

		#endregion

		#region Properties : Private

		private UI.WebControls.ResourceHandlers.UserLevelResourceHandler UserLevelResourceHandler {
			get {
				return _userLevelResourceHandler ?? (_userLevelResourceHandler
					= new UI.WebControls.ResourceHandlers.UserLevelResourceHandler());
			}
		}

		private Norlelia.UI.WebControls.ResourceHandlers.AppLevelResourceHandler AppLevelResourceHandler {
			get {
				return _appLevelResourceHandler ?? (_appLevelResourceHandler
					= new Norlelia.UI.WebControls.ResourceHandlers.AppLevelResourceHandler());
			}
		}

		#endregion

		#region Methods : Private

		/// <summary>
		/// Проверяет что запрошенный ресурс относится к ресурсам пользовательского уровня.
		/// </summary>
		private static bool IsUserLevelResource(HttpContext context)  {
			string source = context.Request.QueryString["s"];
			string sourceModel = context.Request.QueryString["sm"];
			// For example, ?sm=x or ?s=DB selects the user level, while ?s=file or no parameters
			// at all selects the app level.
			return (!string.IsNullOrEmpty(sourceModel) || ((!string.IsNullOrEmpty(source)
				&& (source.ToLower() == "db"))));
		}

		#endregion

		#region Methods : Public

		public IHttpHandler GetHandler(HttpContext context, string requestType, string url, string pathTranslated) {
			if (IsUserLevelResource(context)) {
				return UserLevelResourceHandler;
			}
			return AppLevelResourceHandler;
		}

		/// <summary>
		/// Empty because the handlers are kept and reused, not created per request.
		/// </summary>
		public void ReleaseHandler(IHttpHandler handler) {
		}

		#endregion
	}
}
