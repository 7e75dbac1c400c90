namespace Norlelia.Web.Http.Abstractions
{
	using System.Web;

	#region Class: HttpContext

	/// <summary>
	/// The current HTTP call, as the services read it.
	/// </summary>
	public class HttpContext
	{
		#region Fields: Private

		private readonly HttpContextBase _context;

		#endregion

		#region Constructors: Public

		public HttpContext(HttpContextBase context) {
			Norlelia.Common.ValidateUtilities.CheckArgumentNull(context, nameof(context));
			_context = context;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// The HTTP call being served on this thread, or null outside one.
		/// </summary>
		public static HttpContext Current {
			get {
				System.Web.HttpContext context = System.Web.HttpContext.Current;
				return context == null ? null : new HttpContext(new HttpContextWrapper(context));
			}
		}

		/// <summary>
		/// Session state of the call.
		/// </summary>
		public HttpSessionStateBase Session => _context.Session;

		#endregion
	}

	#endregion
}
