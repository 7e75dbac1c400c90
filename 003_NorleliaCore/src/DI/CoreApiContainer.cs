namespace Norlelia.Core.DI
{
	#region Using Directives

	using System;

	#endregion

	#region Class CoreApiContainer

	/// <summary>
	/// Gives the parts built on Core access to the objects registered in Core's IoC container.
	/// </summary>
	public static class CoreApiContainer
	{
		#region Methods: Public

		/// <summary>
		/// Resolves an object of the specified type.
		/// </summary>
		/// <typeparam name="T"> The type of object to resolve.</typeparam>
		/// <returns> Instance of the specified type.</returns>
		public static T Resolve<T>() {
			return Norlelia.Core.CoreApiContainer.Resolve<T>();
		}

		#endregion
	}

	#endregion
}
