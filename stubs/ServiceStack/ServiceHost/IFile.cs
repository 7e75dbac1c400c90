// Stand-in for ServiceStack v3 (assembly ServiceStack, namespace ServiceStack.ServiceHost): a file posted with a
// request.
namespace ServiceStack.ServiceHost
{
	using System.IO;

	/// <summary>
	/// A file posted with a request.
	/// </summary>
	public interface IFile
	{
		/// <summary>
		/// Name of the file as the client sent it.
		/// </summary>
		string FileName { get; }

		/// <summary>
		/// Length of the file in bytes.
		/// </summary>
		long ContentLength { get; }

		/// <summary>
		/// Content of the file.
		/// </summary>
		Stream InputStream { get; }
	}
}
