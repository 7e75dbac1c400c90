namespace Norlelia.Core.Factories
{
	#region Class: ConstructorArgument

	/// <summary>
	/// Value for the constructor parameter of the given name, passed to <see cref="ClassFactory"/>.
	/// </summary>
	public class ConstructorArgument
	{
		#region Constructors: Public

		public ConstructorArgument(string name, object value) {
			Name = name;
			Value = value;
		}

		#endregion

		#region Properties: Public

		/// <summary>
		/// Constructor parameter name.
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Value of the parameter.
		/// </summary>
		public object Value { get; }

		#endregion
	}

	#endregion
}
