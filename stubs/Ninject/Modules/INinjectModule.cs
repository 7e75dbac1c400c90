// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject.Modules
{
	/// <summary>
	/// A named set of bindings.
	/// </summary>
	public interface INinjectModule
	{
		string Name { get; }

		void OnLoad(IKernel kernel);
	}
}
