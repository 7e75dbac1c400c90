namespace Norlelia.Core.Factories
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using Ninject;
	using Ninject.Modules;
	using Ninject.Parameters;

	#region Class: ClassFactory

	/// <summary>
	/// Creates the replaceable classes of the application from the bindings of the workspace.
	/// </summary>
	public static class ClassFactory
	{
		#region Fields: Private

		private static readonly object _lock = new object();
		private static IKernel _kernel;
		private static readonly Dictionary<Type, Action<IKernel>> _bindings = new Dictionary<Type, Action<IKernel>>();

		#endregion

		#region Properties: Private

		private static IKernel Kernel {
			get {
				lock (_lock) {
					return _kernel ?? (_kernel = new StandardKernel(new NinjectSettings {
						InjectNonPublic = true
					}));
				}
			}
		}

		#endregion

		#region Methods: Private

		private static IParameter[] ToParameters(ConstructorArgument[] arguments) {
			return (arguments ?? new ConstructorArgument[0])
				.Select(argument => (IParameter)new Ninject.Parameters.ConstructorArgument(argument.Name, argument.Value))
				.ToArray();
		}

		private static void AddBinding(Type type, Action<IKernel> binding) {
			lock (_lock) {
				_bindings[type] = binding;
			}
			binding(Kernel);
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Starts a new set of bindings: those made with Bind and ReBind, then the binding modules that the workspace
		/// assembly declares.
		/// </summary>
		/// <param name="workspaceAssembly">Workspace assembly.</param>
		public static void Initialize(Assembly workspaceAssembly) {
			var kernel = new StandardKernel(new NinjectSettings {
				InjectNonPublic = true
			});
			lock (_lock) {
				foreach (Action<IKernel> binding in _bindings.Values) {
					binding(kernel);
				}
			}
			if (workspaceAssembly != null) {
				INinjectModule[] modules = workspaceAssembly.GetTypes()
					.Where(type => typeof(INinjectModule).IsAssignableFrom(type) && type.IsClass && !type.IsAbstract
						&& type.GetConstructor(Type.EmptyTypes) != null)
					.Select(type => (INinjectModule)Activator.CreateInstance(type))
					.ToArray();
				kernel.Load(modules);
			}
			lock (_lock) {
				_kernel = kernel;
			}
		}

		/// <summary>
		/// Binds the type to the method that returns its instance.
		/// </summary>
		public static void Bind<T>(Func<T> method) {
			AddBinding(typeof(T), kernel => kernel.Rebind<T>().ToMethod(context => method()));
		}

		/// <summary>
		/// Binds the type to the implementation, replacing its former binding.
		/// </summary>
		public static void ReBind<T, TImplementation>() where TImplementation : T {
			AddBinding(typeof(T), kernel => kernel.Rebind<T>().To<TImplementation>());
		}

		/// <summary>
		/// Returns the instance of the type bound to <typeparamref name="T"/>.
		/// </summary>
		/// <param name="arguments">Constructor arguments by parameter name.</param>
		public static T Get<T>(params ConstructorArgument[] arguments) {
			return Kernel.Get<T>(ToParameters(arguments));
		}

		/// <summary>
		/// Returns the instance of the type bound to <typeparamref name="T"/>.
		/// </summary>
		public static T Resolve<T>() {
			return Kernel.Get<T>();
		}

		#endregion
	}

	#endregion
}
