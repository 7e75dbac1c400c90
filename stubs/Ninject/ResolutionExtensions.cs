// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject
{
	using Ninject.Parameters;

	/// <summary>
	/// Typed resolution helper.
	/// </summary>
	public static class ResolutionExtensions
	{
		public static T Get<T>(this IKernel kernel, params IParameter[] parameters) {
			return (T)kernel.Get(typeof(T), parameters);
		}
	}
}
