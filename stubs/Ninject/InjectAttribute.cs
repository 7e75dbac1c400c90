// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject
{
	using System;

	/// <summary>
	/// Marks the constructor the kernel is to use.
	/// </summary>
	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Property | AttributeTargets.Method)]
	public class InjectAttribute : Attribute
	{
	}
}
