namespace Norlelia.Web.Http.Abstractions
{
	using System.Collections.Specialized;

	#region Class: RequestDataCollection

	/// <summary>
	/// Named values of a request (query string or form fields).
	/// </summary>
	public class RequestDataCollection
	{
		#region Fields: Private

		private readonly NameValueCollection _values;

		#endregion

		#region Constructors: Public

		public RequestDataCollection(NameValueCollection values) {
			_values = values ?? new NameValueCollection();
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Value of <paramref name="name"/>, or null when the request has none.
		/// </summary>
		public string this[string name] => _values[name];

		#endregion
	}

	#endregion
}
