// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject.Syntax
{
	using System;
	using Ninject.Activation;

	/// <summary>
	/// Says what a service is bound to.
	/// </summary>
	public interface IBindingToSyntax<T>
	{
		IBindingInSyntax<T> To<TImplementation>() where TImplementation : T;

		IBindingInSyntax<T> ToConstant(T value);

		IBindingInSyntax<T> ToMethod(Func<IContext, T> method);
	}

	/// <summary>
	/// Scope of a binding.
	/// </summary>
	public interface IBindingInSyntax<T>
	{
		void InSingletonScope();
	}
}
