namespace Norlelia.Core
{
	#region Using Directives

	using System;
	using System.Linq;
	using Ninject;
	using Ninject.Modules;
	using Ninject.Parameters;
	using Ninject.Syntax;
	using Norlelia.Common;

	#endregion

	#region Class CoreApiContainer

	/// <summary>
	/// Provides access to <see cref="IoC"/> container for loading and resolving objects.
	/// </summary>
	internal static class CoreApiContainer
	{
		#region Properties: Private

		private static IKernel _kernel;
		private static IKernel Kernel {
			get {
				// The kernel is created on first use. InjectNonPublic allows internal types, such
				// as CurrentUserInfo, to receive injection.
				return _kernel ?? (_kernel = new StandardKernel(new NinjectSettings {
					InjectNonPublic = true
				}));
			}
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Resolves an object of the specified type.
		/// </summary>
		/// <typeparam name="T"> The type of object to resolve.</typeparam>
		/// <returns> Instance of the specified type.</returns>
		public static T Resolve<T>() {
			return Kernel.Get<T>();
		}

		/// <summary>
		/// Resolves an object of the specified type.
		/// </summary>
		/// <param name="type"> The type of object to resolve.</param>
		/// <returns> Instance of the specified type.</returns>
		public static object Resolve(Type type) {
			return Kernel.Get(type);
		}

		/// <summary>
		/// Registers object in the container.
		/// </summary>
		/// <typeparam name="T"> The type of object to register.</typeparam>
		public static IBindingToSyntax<T> Bind<T>() {
			return Kernel.Bind<T>();
		}

		/// <summary>
		/// Remove previously registered object in the container.
		/// </summary>
		/// <typeparam name="T"> The type of object to remove.</typeparam>
		public static void Unbind<T>() {
			Kernel.Unbind<T>();
		}

		/// <summary>
		/// Adds modules to the container.
		/// </summary>
		/// <param name="modules">Modules to load.</param>
		public static void Load(params INinjectModule[] modules) {
			// Modules whose name is already loaded are skipped, so repeated calls with the same
			// modules do not throw.
			modules.Where(module => !Kernel.HasModule(module.Name)).ForEach(module => Kernel.Load(module));
		}

		#endregion
	}

	#endregion
}
