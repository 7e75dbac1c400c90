// Stand-in for ServiceStack v3 (assembly ServiceStack, namespace ServiceStack.ServiceInterface): the base class of a
// service whose public methods Any/Get/Post/Put/Delete answer one request DTO each.
namespace ServiceStack.ServiceInterface
{
	using ServiceStack.ServiceHost;

	/// <summary>
	/// Base class of a service. <see cref="ServiceStackHttpHandler"/> creates the service for each request, sets its
	/// <see cref="RequestContext"/> and calls the method that takes the request DTO.
	/// </summary>
	public abstract class Service
	{
		/// <summary>
		/// The request being answered.
		/// </summary>
		public IRequestContext RequestContext { get; set; }
	}
}
