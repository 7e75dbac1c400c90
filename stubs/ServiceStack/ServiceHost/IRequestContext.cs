// Stand-in for ServiceStack v3 (assembly ServiceStack, namespace ServiceStack.ServiceHost): what a service knows of
// the HTTP request it answers.
namespace ServiceStack.ServiceHost
{
	/// <summary>
	/// The request a service answers.
	/// </summary>
	public interface IRequestContext
	{
		/// <summary>
		/// Files posted with the request.
		/// </summary>
		IFile[] Files { get; }
	}
}
