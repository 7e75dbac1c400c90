/*
 * Evaluates a C# expression over named variables by wrapping it in a generated static method,
 * compiling it with Roslyn and invoking it. SetVariable records each value with its type and adds
 * that type's assembly to the references. Eval and Validate build source in which each variable is
 * a typed local, cast from an object array in the order of the variable names at that call. Eval
 * emits and loads a new assembly on every call, while Validate only collects compiler diagnostics.
 * Default references are the loaded non-dynamic assemblies that have a file location; they are
 * gathered once and shared by all sessions.
 */
namespace Norlelia.Core.Process
{
	#region Using

	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Reflection;
	using System.Text;
	using Microsoft.CodeAnalysis;
	using Microsoft.CodeAnalysis.CSharp;

	#endregion

	#region Class: ScriptSession

	/// <summary>
	/// Script session that works out process formulas: the formula is compiled as a C# expression
	/// over the variables of the session, and the compiled expression is run.
	/// </summary>
	public class ScriptSession : IScriptSession
	{

		#region Class: Variable

		private class Variable
		{
			public object Value { get; set; }
			public Type Type { get; set; }
		}

		#endregion

		#region Constants: Private

		private const string ClassName = "ScriptExpression";
		private const string MethodName = "Evaluate";

		#endregion

		#region Fields: Private

		private static readonly object _referencesLock = new object();
		/// <summary>
		/// Filled once under _referencesLock. Assemblies loaded after that time reach a compilation
		/// only through a session's _referencedAssemblies.
		/// </summary>
		private static List<MetadataReference> _defaultReferences;
		private readonly Dictionary<string, Variable> _variables = new Dictionary<string, Variable>();
		private readonly HashSet<Assembly> _referencedAssemblies = new HashSet<Assembly>();

		#endregion

		#region Methods: Private

		private static IEnumerable<MetadataReference> GetDefaultReferences() {
			lock (_referencesLock) {
				if (_defaultReferences == null) {
					_defaultReferences = AppDomain.CurrentDomain.GetAssemblies()
						.Where(assembly => !assembly.IsDynamic && !string.IsNullOrEmpty(assembly.Location))
						.Select(assembly => (MetadataReference)MetadataReference.CreateFromFile(assembly.Location))
						.ToList();
				}
				return _defaultReferences;
			}
		}

		/// <summary>
		/// Gives a fully qualified name for generated source: '+' of nested types becomes '.', the
		/// generic arity suffix is cut, and type arguments are named recursively. For example,
		/// List&lt;int&gt; gives
		/// global::System.Collections.Generic.List&lt;global::System.Int32&gt;.
		/// </summary>
		private static string GetTypeName(Type type) {
			if (type.IsGenericType) {
				string name = type.GetGenericTypeDefinition().FullName;
				name = name.Substring(0, name.IndexOf('`'));
				return "global::" + name.Replace('+', '.') + "<" +
					string.Join(", ", type.GetGenericArguments().Select(GetTypeName)) + ">";
			}
			if (type.IsArray) {
				return GetTypeName(type.GetElementType()) + "[]";
			}
			return "global::" + type.FullName.Replace('+', '.');
		}

		private string BuildSource(string expression, Type resultType, List<string> variableNames) {
			var sb = new StringBuilder();
			sb.AppendLine("using System;");
			sb.AppendLine("using System.Linq;");
			sb.AppendLine("using Norlelia.Common;");
			sb.AppendLine("using Norlelia.Core;");
			sb.AppendLine("public static class " + ClassName + " {");
			sb.AppendLine("\tpublic static object " + MethodName + "(object[] __values) {");
			// Variable i is read from __values[i], and Eval builds that array from the same name
			// list, so the two stay aligned.
			for (int i = 0; i < variableNames.Count; i++) {
				Variable variable = _variables[variableNames[i]];
				string typeName = GetTypeName(variable.Type);
				sb.AppendFormat("\t\t{0} {1} = ({0})__values[{2}];", typeName, variableNames[i], i);
				sb.AppendLine();
			}
			// With no result type, or with void, the expression is only boxed to object. Otherwise
			// it is first cast to the result type, so the cast takes part in compilation and in
			// Validate.
			string cast = resultType == null || resultType == typeof(void) ? "(object)" : "(" + GetTypeName(resultType) + ")";
			sb.AppendLine("\t\treturn " + cast + "(" + expression + ");");
			sb.AppendLine("\t}");
			sb.AppendLine("}");
			return sb.ToString();
		}

		private CSharpCompilation Compile(string expression, Type resultType, List<string> variableNames) {
			string source = BuildSource(expression, resultType, variableNames);
			var references = new List<MetadataReference>(GetDefaultReferences());
			foreach (Assembly assembly in _referencedAssemblies) {
				if (!string.IsNullOrEmpty(assembly.Location)) {
					references.Add(MetadataReference.CreateFromFile(assembly.Location));
				}
			}
			return CSharpCompilation.Create("Script" + Guid.NewGuid().ToString("N"),
				new[] { CSharpSyntaxTree.ParseText(source) }, references,
				new CSharpCompilationOptions(OutputKind.DynamicallyLinkedLibrary));
		}

		private static string GetErrors(IEnumerable<Diagnostic> diagnostics) {
			return string.Join("; ", diagnostics
				.Where(diagnostic => diagnostic.Severity == DiagnosticSeverity.Error)
				.Select(diagnostic => diagnostic.GetMessage()));
		}

		#endregion

		#region Methods: Public

		public T Eval<T>(string expression) {
			object value = Eval(expression, typeof(T));
			// A null result becomes default(T), so for a value type it gives 0 or false rather
			// than throwing.
			return value == null ? default(T) : (T)value;
		}

		/// <summary>
		/// Compiles the expression and returns its value, converted to <paramref name="resultType"/>
		/// when one is given.
		/// </summary>
		public object Eval(string expression, Type resultType = null) {
			var variableNames = _variables.Keys.ToList();
			CSharpCompilation compilation = Compile(expression, resultType, variableNames);
			using (var stream = new MemoryStream()) {
				var result = compilation.Emit(stream);
				if (!result.Success) {
					throw new ValidateExpressionException(expression, GetErrors(result.Diagnostics));
				}
				// Each call loads a new assembly into the current AppDomain from the emitted
				// bytes.
				Assembly assembly = Assembly.Load(stream.ToArray());
				MethodInfo method = assembly.GetType(ClassName).GetMethod(MethodName);
				object[] values = variableNames.Select(name => _variables[name].Value).ToArray();
				try {
					return method.Invoke(null, new object[] { values });
				} catch (TargetInvocationException e) {
					// Rethrows the exception raised by the expression itself rather than the
					// reflection wrapper.
					throw e.InnerException ?? e;
				}
			}
		}

		public void SetVariable(string name, object value) {
			SetVariable(name, value, value == null ? typeof(object) : value.GetType());
		}

		/// <summary>
		/// A null type is stored as object, so the generated local is typed object and the
		/// expression sees none of the value's own members.
		/// </summary>
		public void SetVariable(string name, object value, Type type) {
			_variables[name] = new Variable {
				Value = value,
				Type = type ?? typeof(object)
			};
			AddReference(type ?? typeof(object));
		}

		public void AddReference(Type type) {
			_referencedAssemblies.Add(type.Assembly);
		}

		/// <summary>
		/// Checks that the expression compiles and gives a value of <paramref name="resultType"/>;
		/// throws <see cref="ValidateExpressionException"/> with the compiler messages otherwise.
		/// </summary>
		public void Validate(string expression, Type resultType) {
			CSharpCompilation compilation = Compile(expression, resultType, _variables.Keys.ToList());
			// Only errors count; warnings do not fail validation, and nothing is emitted or
			// loaded.
			string errors = GetErrors(compilation.GetDiagnostics());
			if (!string.IsNullOrEmpty(errors)) {
				throw new ValidateExpressionException(expression, errors);
			}
		}

		public void Dispose() {
			// Only the variables are cleared; the referenced assemblies are kept.
			_variables.Clear();
		}

		#endregion

	}

	#endregion

}
