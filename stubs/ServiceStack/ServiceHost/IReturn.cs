// Stand-in for ServiceStack v3 (assembly ServiceStack, namespace ServiceStack.ServiceHost): the marker of a request
// DTO and of the response type its service returns.
namespace ServiceStack.ServiceHost
{
	/// <summary>
	/// Marks a request DTO.
	/// </summary>
	public interface IReturn
	{
	}

	/// <summary>
	/// Marks a request DTO whose service returns <typeparamref name="T"/>.
	/// </summary>
	public interface IReturn<T> : IReturn
	{
	}
}
