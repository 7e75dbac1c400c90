// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject.Activation
{
	using Ninject.Parameters;

	/// <summary>
	/// Context of one activation, handed to method bindings.
	/// </summary>
	public interface IContext
	{
		IKernel Kernel { get; }

		IParameter[] Parameters { get; }
	}
}
