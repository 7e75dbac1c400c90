namespace Norlelia.UI.WebControls
{
	#region Using Directives

	using System;
	using System.Web;

	#endregion

	#region Class: Ext

	/// <summary>
	/// Facts about the current request that the controls read: whether it is an AJAX request of
	/// the client scripts.
	/// </summary>
	public static class Ext
	{
		#region Constants: Public

		/// <summary>
		/// Header the client scripts send with their AJAX requests.
		/// </summary>
		public const string AjaxRequestHeaderName = "X-Requested-With";

		/// <summary>
		/// Value of <see cref="AjaxRequestHeaderName"/> in an AJAX request.
		/// </summary>
		public const string AjaxRequestHeaderValue = "XMLHttpRequest";

		#endregion

		#region Properties: Public

		/// <summary>
		/// Gets a value indicating whether the current request is an AJAX request.
		/// </summary>
		public static bool IsAjaxRequest {
			get {
				HttpContext context = HttpContext.Current;
				if (context == null) {
					return false;
				}
				return string.Equals(context.Request.Headers[AjaxRequestHeaderName], AjaxRequestHeaderValue,
					StringComparison.OrdinalIgnoreCase);
			}
		}


		/// <summary>
		/// Gets a value indicating whether the browser of the current request is Internet Explorer 6.
		/// </summary>
		public static bool IsIE6 {
			get {
				HttpContext context = HttpContext.Current;
				string userAgent = context?.Request.UserAgent;
				return !string.IsNullOrEmpty(userAgent) && userAgent.Contains("MSIE 6");
			}
		}

		#endregion
	}

	#endregion
}
