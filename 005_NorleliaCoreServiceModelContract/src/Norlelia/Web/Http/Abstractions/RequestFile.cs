namespace Norlelia.Web.Http.Abstractions
{
	using System.IO;

	#region Class: RequestFile

	/// <summary>
	/// A file posted with a request.
	/// </summary>
	public class RequestFile
	{
		#region Constructors: Public

		public RequestFile(string fileName, Stream inputStream) {
			FileName = fileName;
			InputStream = inputStream;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Name of the file as the client sent it.
		/// </summary>
		public string FileName { get; }

		/// <summary>
		/// Content of the file.
		/// </summary>
		public Stream InputStream { get; }

		#endregion
	}

	#endregion
}
