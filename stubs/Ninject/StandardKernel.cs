// Stand-in for the Ninject assembly (dependency injection kernel): only the members Norlelia.Core calls.
namespace Ninject
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Reflection;
	using Ninject.Activation;
	using Ninject.Modules;
	using Ninject.Parameters;
	using Ninject.Syntax;

	/// <summary>
	/// Kernel that keeps one binding a service type. A binding creates an implementation type through its
	/// constructor (the one marked <see cref="InjectAttribute"/>, else the one with most parameters the kernel
	/// can fill), returns a constant or calls a method. An unbound concrete class resolves to itself.
	/// </summary>
	public class StandardKernel : IKernel
	{
		#region Class: Binding

		private class Binding<T> : IBindingToSyntax<T>, IBindingInSyntax<T>, IBinding
		{
			private Func<IContext, object> _provider;
			private bool _isSingleton;
			private bool _isSingletonCreated;
			private object _singleton;
			private readonly object _lock = new object();

			public Binding(StandardKernel kernel) {
				Kernel = kernel;
			}

			private StandardKernel Kernel { get; }

			public IBindingInSyntax<T> To<TImplementation>() where TImplementation : T {
				_provider = context => Kernel.Create(typeof(TImplementation), context.Parameters);
				return this;
			}

			public IBindingInSyntax<T> ToConstant(T value) {
				_provider = context => value;
				return this;
			}

			public IBindingInSyntax<T> ToMethod(Func<IContext, T> method) {
				_provider = context => method(context);
				return this;
			}

			public void InSingletonScope() {
				_isSingleton = true;
			}

			public object Resolve(IContext context) {
				if (_provider == null) {
					throw new ActivationException("Binding of " + typeof(T).FullName + " has no target.");
				}
				if (!_isSingleton) {
					return _provider(context);
				}
				lock (_lock) {
					if (!_isSingletonCreated) {
						_singleton = _provider(context);
						_isSingletonCreated = true;
					}
					return _singleton;
				}
			}
		}

		private interface IBinding
		{
			object Resolve(IContext context);
		}

		private class Context : IContext
		{
			public IKernel Kernel { get; set; }

			public IParameter[] Parameters { get; set; }
		}

		#endregion

		#region Fields: Private

		private readonly Dictionary<Type, IBinding> _bindings = new Dictionary<Type, IBinding>();
		private readonly HashSet<string> _modules = new HashSet<string>();
		private readonly NinjectSettings _settings;

		#endregion

		#region Constructors: Public

		public StandardKernel(params INinjectModule[] modules) : this(new NinjectSettings(), modules) {
		}

		public StandardKernel(NinjectSettings settings, params INinjectModule[] modules) {
			_settings = settings ?? new NinjectSettings();
			Load(modules);
		}

		#endregion

		#region Methods: Private

		private IBinding FindBinding(Type service) {
			lock (_bindings) {
				IBinding binding;
				return _bindings.TryGetValue(service, out binding) ? binding : null;
			}
		}

		private bool CanResolve(Type type, IParameter[] parameters, string parameterName) {
			if (parameters.Any(p => p.Name == parameterName)) {
				return true;
			}
			return FindBinding(type) != null || (type.IsClass && !type.IsAbstract && type != typeof(string)
				&& !type.IsArray);
		}

		private object Create(Type type, IParameter[] parameters) {
			BindingFlags flags = BindingFlags.Instance | BindingFlags.Public;
			if (_settings.InjectNonPublic) {
				flags |= BindingFlags.NonPublic;
			}
			ConstructorInfo[] constructors = type.GetConstructors(flags);
			ConstructorInfo constructor = constructors.FirstOrDefault(c => c.IsDefined(typeof(InjectAttribute), false))
				?? constructors
					.Where(c => c.GetParameters().All(p => CanResolve(p.ParameterType, parameters, p.Name)))
					.OrderByDescending(c => c.GetParameters().Length)
					.FirstOrDefault();
			if (constructor == null) {
				throw new ActivationException("No constructor of " + type.FullName + " can be used.");
			}
			object[] arguments = constructor.GetParameters().Select(p => {
				IParameter parameter = parameters.FirstOrDefault(item => item.Name == p.Name);
				return parameter != null ? parameter.Value : Get(p.ParameterType);
			}).ToArray();
			return constructor.Invoke(arguments);
		}

		#endregion

		#region Methods: Public

		public IBindingToSyntax<T> Bind<T>() {
			lock (_bindings) {
				// A second Bind of a service that is already bound throws here, unlike Ninject,
				// which keeps several bindings for one service and throws only when a resolution
				// matches more than one of them.
				if (_bindings.ContainsKey(typeof(T))) {
					throw new ActivationException("Service " + typeof(T).FullName + " is already bound.");
				}
				var binding = new Binding<T>(this);
				_bindings[typeof(T)] = binding;
				return binding;
			}
		}

		public IBindingToSyntax<T> Rebind<T>() {
			Unbind<T>();
			return Bind<T>();
		}

		public void Unbind<T>() {
			lock (_bindings) {
				_bindings.Remove(typeof(T));
			}
		}

		public bool HasModule(string name) {
			return _modules.Contains(name);
		}

		public void Load(params INinjectModule[] modules) {
			foreach (INinjectModule module in modules ?? new INinjectModule[0]) {
				// A module name that is already loaded throws ActivationException in this stub,
				// where Ninject throws NotSupportedException.
				if (!_modules.Add(module.Name)) {
					throw new ActivationException("Module " + module.Name + " is already loaded.");
				}
				module.OnLoad(this);
			}
		}

		public object Get(Type service, params IParameter[] parameters) {
			parameters = parameters ?? new IParameter[0];
			IBinding binding = FindBinding(service);
			if (binding != null) {
				return binding.Resolve(new Context { Kernel = this, Parameters = parameters });
			}
			if (service.IsClass && !service.IsAbstract) {
				return Create(service, parameters);
			}
			throw new ActivationException("No binding of " + service.FullName + ".");
		}

		/// <summary>
		/// This stub only clears the bindings. Ninject's kernel also disposes the singleton-scoped
		/// instances it created that implement IDisposable, which this stub leaves alive.
		/// </summary>
		public void Dispose() {
			lock (_bindings) {
				_bindings.Clear();
			}
		}

		#endregion
	}
}
