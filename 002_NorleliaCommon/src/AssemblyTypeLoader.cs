using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Common.Logging;

namespace Norlelia.Common
{

	/// <summary>
	/// Загрузчик типов из сборки.
	/// </summary>
	public class AssemblyTypeLoader : IAssemblyTypeLoader 
	{

		#region Fields: Private

		private static readonly ILog _log = LogManager.GetLogger(typeof(AssemblyTypeLoader));

		#endregion

		#region Methods: Public

		/// <summary>
		/// Возвращает список типов сборки.
		/// </summary>
		/// <param name="assembly">Загружаемая сборка.</param>
		/// <returns>Типы сборки.</returns>
		public IEnumerable<Type> GetTypes(Assembly assembly) {
			// When some types fail to load, the types that did load are still returned.
			try {
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException ex) {
				// Types that failed to load appear as null entries in the exception's array and
				// are filtered out.
				IEnumerable<Type> types = ex.Types?.Where(item => item != null);
				// Each loader exception is logged separately, and none is rethrown.
				ex.LoaderExceptions?.ForEach(exception => _log.Error($"Error while loading assembly {assembly.FullName}: ", exception));
				return types ?? new Type[0];
			}
		}

		/// <summary>
		/// Возвращает список типов сборок.
		/// </summary>
		/// <param name="assemblies">Загружаемые сборки.</param>
		/// <returns>Списк типов сборок.</returns>
		public IEnumerable<Type> GetTypes(IEnumerable<Assembly> assemblies) {
			// Evaluated lazily, so assemblies are only read as the result is enumerated.
			return assemblies.SelectMany(GetTypes);
		}
		#endregion

	}
}
