// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject.Parameters
{
	/// <summary>
	/// Value for the constructor parameter of the given name.
	/// </summary>
	public class ConstructorArgument : IParameter
	{
		public ConstructorArgument(string name, object value) {
			Name = name;
			Value = value;
		}

		public string Name { get; }

		public object Value { get; }
	}
}
