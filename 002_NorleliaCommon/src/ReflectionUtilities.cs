namespace Norlelia.Common
{
	using System;
	using System.Linq.Expressions;
	using System.Reflection;
	using System.Text.RegularExpressions;

	#region Class: ReflectionUtilities

	/// <summary>
	/// Methods that work with types and their members through reflection.
	/// </summary>
	public static class ReflectionUtilities
	{

		#region Fields: Private

		private static readonly Regex _assemblyDetailsRegex =
			new Regex(@",\s*(Version|Culture|PublicKeyToken)=[^,\]]*", RegexOptions.Compiled);

		#endregion

		#region Methods: Private

		private static PropertyInfo GetProperty(object source, string propertyName) {
			ValidateUtilities.CheckArgumentNull(source, nameof(source));
			ValidateUtilities.CheckArgumentNullOrEmpty(propertyName, nameof(propertyName));
			PropertyInfo property = source.GetType().GetProperty(propertyName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (property == null) {
				throw new ItemNotFoundException(propertyName);
			}
			return property;
		}

		#endregion

		#region Methods: Public

		/// <summary>
		/// Returns the name of <paramref name="type"/> with the assembly name but without the version,
		/// culture and public key token, e.g. "System.Int32, mscorlib".
		/// </summary>
		public static string GetTypeNameWithoutAssemblyDetails(Type type) {
			ValidateUtilities.CheckArgumentNull(type, nameof(type));
			return _assemblyDetailsRegex.Replace(type.AssemblyQualifiedName, string.Empty);
		}

		/// <summary>
		/// Returns a function that creates instances of <paramref name="type"/> by its parameterless
		/// constructor; null when the type is null, is not a <typeparamref name="T"/> or has no such
		/// constructor.
		/// </summary>
		public static Func<T> GetInstanceFactory<T>(Type type) {
			if (type == null || type.IsAbstract || !typeof(T).IsAssignableFrom(type)) {
				return null;
			}
			if (type.IsValueType) {
				return () => (T)Activator.CreateInstance(type);
			}
			ConstructorInfo constructor = type.GetConstructor(
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (constructor == null) {
				return null;
			}
			Expression body = Expression.Convert(Expression.New(constructor), typeof(T));
			return Expression.Lambda<Func<T>>(body).Compile();
		}

		/// <summary>
		/// Returns the value of the property <paramref name="propertyName"/> of <paramref name="source"/>.
		/// </summary>
		/// <exception cref="ItemNotFoundException">The object has no such property.</exception>
		public static object GetPropertyValue(this object source, string propertyName) {
			return GetProperty(source, propertyName).GetValue(source, null);
		}

		/// <summary>
		/// Sets the property <paramref name="propertyName"/> of <paramref name="source"/> to <paramref name="value"/>.
		/// </summary>
		/// <exception cref="ItemNotFoundException">The object has no such property.</exception>
		public static void SetPropertyValue(object source, string propertyName, object value) {
			GetProperty(source, propertyName).SetValue(source, value, null);
		}

		/// <summary>
		/// Gets the value of the property <paramref name="propertyName"/> of <paramref name="source"/>;
		/// false when the object has no such property.
		/// </summary>
		public static bool TryGetPropertyValue(this object source, string propertyName, out object value) {
			PropertyInfo property = source?.GetType().GetProperty(propertyName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			value = property?.GetValue(source, null);
			return property != null;
		}

		/// <summary>
		/// Sets the property <paramref name="propertyName"/> of <paramref name="source"/>; false when the
		/// object has no such writable property.
		/// </summary>
		public static bool TrySetPropertyValue(object source, string propertyName, object value) {
			PropertyInfo property = source?.GetType().GetProperty(propertyName,
				BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			if (property == null || !property.CanWrite) {
				return false;
			}
			property.SetValue(source, value, null);
			return true;
		}

		/// <summary>
		/// Returns the value of <paramref name="property"/> of <paramref name="source"/>, through a
		/// non-public getter too.
		/// </summary>
		public static object ForceGetValue(this PropertyInfo property, object source) {
			ValidateUtilities.CheckArgumentNull(property, nameof(property));
			MethodInfo getter = property.GetGetMethod(true);
			return getter == null ? null : getter.Invoke(source, null);
		}

		/// <summary>
		/// Returns the value at the property path <paramref name="path"/> ("Property.Nested") of
		/// <paramref name="source"/>; null when a value on the way is null.
		/// </summary>
		public static object GetPropertyValueByPath(this object source, string path) {
			ValidateUtilities.CheckArgumentNullOrEmpty(path, nameof(path));
			object value = source;
			foreach (string propertyName in path.Split('.')) {
				if (value == null) {
					return null;
				}
				value = GetPropertyValue(value, propertyName);
			}
			return value;
		}

		/// <summary>
		/// Returns the property that <paramref name="expression"/> reads, e.g. <c>x => x.Name</c>.
		/// </summary>
		/// <exception cref="ArgumentException">The expression does not read a property.</exception>
		public static PropertyInfo GetPropertyInfo<TSource, TValue>(this Expression<Func<TSource, TValue>> expression) {
			ValidateUtilities.CheckArgumentNull(expression, nameof(expression));
			Expression body = expression.Body;
			if (body is UnaryExpression unaryExpression && unaryExpression.NodeType == ExpressionType.Convert) {
				body = unaryExpression.Operand;
			}
			if (body is MemberExpression memberExpression && memberExpression.Member is PropertyInfo propertyInfo) {
				return propertyInfo;
			}
			throw new ArgumentException(string.Format("Expression '{0}' does not refer to a property.", expression),
				nameof(expression));
		}

		/// <summary>
		/// Returns the default value of <paramref name="type"/>: null for reference types.
		/// </summary>
		public static object GetDefValue(Type type) {
			ValidateUtilities.CheckArgumentNull(type, nameof(type));
			return type.IsValueType ? Activator.CreateInstance(type) : null;
		}

		/// <summary>
		/// Returns the type of <paramref name="assembly"/> whose name without namespace is
		/// <paramref name="shortName"/>, or null; types that fail to load are skipped.
		/// </summary>
		public static Type FindTypeByShortName(this Assembly assembly, string shortName) {
			ValidateUtilities.CheckArgumentNull(assembly, nameof(assembly));
			Type[] types;
			try {
				types = assembly.GetTypes();
			} catch (ReflectionTypeLoadException e) {
				types = e.Types;
			}
			foreach (Type type in types) {
				if (type != null && type.Name == shortName) {
					return type;
				}
			}
			return null;
		}

		#endregion

	}

	#endregion

}
