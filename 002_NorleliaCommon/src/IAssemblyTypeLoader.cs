namespace Norlelia.Common
{
	using System;
	using System.Collections.Generic;
	using System.Reflection;

	#region Interface: IAssemblyTypeLoader

	/// <summary>
	/// Loads the types of assemblies.
	/// </summary>
	public interface IAssemblyTypeLoader
	{

		/// <summary>
		/// Returns the types of <paramref name="assembly"/> that can be loaded.
		/// </summary>
		IEnumerable<Type> GetTypes(Assembly assembly);

		/// <summary>
		/// Returns the types of <paramref name="assemblies"/> that can be loaded.
		/// </summary>
		IEnumerable<Type> GetTypes(IEnumerable<Assembly> assemblies);

	}

	#endregion

}
