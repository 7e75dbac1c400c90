namespace Norlelia.Web.Http.Abstractions
{
	using System.Collections.Specialized;
	using System.Web;

	#region Class: HttpRequest

	/// <summary>
	/// The request of the current HTTP call, as the services read it: headers, query string, form fields and
	/// posted files.
	/// </summary>
	public class HttpRequest
	{
		#region Fields: Private

		private readonly HttpRequestBase _request;
		private RequestDataCollection _queryString;
		private RequestDataCollection _form;
		private RequestFileCollection _files;

		#endregion

		#region Constructors: Public

		public HttpRequest(HttpRequestBase request) {
			Norlelia.Common.ValidateUtilities.CheckArgumentNull(request, nameof(request));
			_request = request;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Request headers.
		/// </summary>
		public NameValueCollection Headers => _request.Headers;

		/// <summary>
		/// Values of the query string.
		/// </summary>
		public RequestDataCollection QueryString => _queryString ?? (_queryString = new RequestDataCollection(_request.QueryString));

		/// <summary>
		/// Posted form fields.
		/// </summary>
		public RequestDataCollection Form => _form ?? (_form = new RequestDataCollection(_request.Form));

		/// <summary>
		/// Posted files.
		/// </summary>
		public RequestFileCollection Files => _files ?? (_files = new RequestFileCollection(_request.Files));

		#endregion
	}

	#endregion
}
