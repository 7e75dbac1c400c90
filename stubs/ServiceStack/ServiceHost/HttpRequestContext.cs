// Stand-in for ServiceStack v3 (assembly ServiceStack, namespace ServiceStack.ServiceHost): the request context over
// an ASP.NET request.
namespace ServiceStack.ServiceHost
{
	using System.IO;
	using System.Linq;
	using System.Web;

	/// <summary>
	/// <see cref="IRequestContext"/> over an ASP.NET request.
	/// </summary>
	public class HttpRequestContext : IRequestContext
	{
		private sealed class HttpFile : IFile
		{
			public string FileName { get; set; }
			public long ContentLength { get; set; }
			public Stream InputStream { get; set; }
		}

		private readonly HttpRequestBase _request;
		private IFile[] _files;

		public HttpRequestContext(HttpRequestBase request) {
			_request = request;
		}

		/// <inheritdoc />
		public IFile[] Files {
			get {
				if (_files == null) {
					HttpFileCollectionBase files = _request?.Files;
					_files = files == null
						? new IFile[0]
						: Enumerable.Range(0, files.Count).Select(i => files[i]).Select(file => (IFile)new HttpFile {
							FileName = file.FileName,
							ContentLength = file.ContentLength,
							InputStream = file.InputStream
						}).ToArray();
				}
				return _files;
			}
		}
	}
}
