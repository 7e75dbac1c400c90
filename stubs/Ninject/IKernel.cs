// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject
{
	using System;
	using Ninject.Modules;
	using Ninject.Parameters;
	using Ninject.Syntax;

	/// <summary>
	/// Kernel: holds bindings and resolves services from them.
	/// </summary>
	public interface IKernel : IDisposable
	{
		IBindingToSyntax<T> Bind<T>();

		IBindingToSyntax<T> Rebind<T>();

		void Unbind<T>();

		bool HasModule(string name);

		void Load(params INinjectModule[] modules);

		object Get(Type service, params IParameter[] parameters);
	}
}
