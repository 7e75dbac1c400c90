namespace Norlelia.Web.Http.Abstractions
{
	using System.Web;

	#region Class: RequestFileCollection

	/// <summary>
	/// Files posted with a request.
	/// </summary>
	public class RequestFileCollection
	{
		#region Fields: Private

		private readonly HttpFileCollectionBase _files;

		#endregion

		#region Constructors: Public

		public RequestFileCollection(HttpFileCollectionBase files) {
			_files = files;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// File posted under the field <paramref name="name"/>, or null when there is none.
		/// </summary>
		public RequestFile this[string name] {
			get {
				HttpPostedFileBase file = _files?[name];
				return file == null ? null : new RequestFile(file.FileName, file.InputStream);
			}
		}

		#endregion
	}

	#endregion
}
