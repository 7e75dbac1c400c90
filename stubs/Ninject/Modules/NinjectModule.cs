// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject.Modules
{
	using Ninject.Syntax;

	/// <summary>
	/// Base of a module: <see cref="Load"/> declares the bindings, which go to the kernel that loads it.
	/// </summary>
	public abstract class NinjectModule : INinjectModule
	{
		public IKernel Kernel { get; private set; }

		public virtual string Name {
			get {
				return GetType().FullName;
			}
		}

		public abstract void Load();

		public void OnLoad(IKernel kernel) {
			Kernel = kernel;
			Load();
		}

		protected IBindingToSyntax<T> Bind<T>() {
			return Kernel.Bind<T>();
		}

		protected IBindingToSyntax<T> Rebind<T>() {
			return Kernel.Rebind<T>();
		}
	}
}
