// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject.Parameters
{
	/// <summary>
	/// A value handed to the kernel for one activation.
	/// </summary>
	public interface IParameter
	{
		string Name { get; }

		object Value { get; }
	}
}
