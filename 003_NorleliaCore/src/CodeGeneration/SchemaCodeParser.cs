/*
 * Prepares C# source text for schemas in two ways. SchemaCodeParser.Parse reads a source stream
 * and replaces the schema-name, parent-name and last-version macros with real names, looking up
 * the last one by the GUID written inside the macro. SourceSyntaxHelper builds source for editing
 * one method and returns three strings: a header that opens a namespace, class and method, the
 * method body, and a footer that closes all three. In Advanced mode the header is the schema's
 * generated source with method regions reduced to stubs, its classes made partial, and a partial
 * class with the target signature appended. In General mode it is a fixed wrapper class.
 */
namespace Norlelia.Core.CodeGeneration
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Text.RegularExpressions;
	using Norlelia.Common;

	using Norlelia.Core.Packages;

	public class SchemaCodeParser
	{
		/// <summary>
		/// Group 1 captures the text between the parentheses after the macro name, and Parse reads
		/// it as a GUID.
		/// </summary>
		private static readonly Regex _parseLastSchemaVersionNameMacros =
			new Regex(string.Format(CodeGenerator.LastSchemaVersionNameMacros, @"\((.*)\)"));
		public static string Parse(UserConnection userConnection, SchemaDescriptor schema, 
			Stream sourceStream) {
			// Disposing the reader also closes the caller's stream.
			using (var sr = new StreamReader(sourceStream)) {
				string result = sr.ReadToEnd();
				if (schema != null) {
					result = result.Replace(
						CodeGenerator.SchemaNameMacros, schema.Name);
					// Without a parent, the parent-name macro stays in the text unchanged.
					if (schema.Parent != null) {
						result = result.Replace(CodeGenerator.ParentSchemaNameMacros, schema.Parent.Name);
					}
				}
				var maches = _parseLastSchemaVersionNameMacros.Matches(result);
				foreach (Match mach in maches) {
					// Two groups means the whole match plus the captured text. Text that is not a
					// GUID makes the Guid constructor throw FormatException.
					if (mach.Groups.Count == 2) {
						var behaviorUId = new Guid(mach.Groups[1].Value);
						// Replace swaps every occurrence of the matched macro text, so identical
						// macros are all resolved on the first pass.
						string lastVersionSchemaName = userConnection.ProcessSchemaManager
							.GetMaxVersionSchemaManagerItemByParentUId(behaviorUId).Name;
						result = result.Replace(mach.Value, lastVersionSchemaName);
					}
				}
				return result;
			}
		}
	}
	
	public static class SourceSyntaxHelper
	{
		#region Constants: Private

		/// <summary>
		/// Doubled braces are escapes for string.Format. This header leaves three blocks open
		/// (namespace, class and method), and the three braces of DummyFooterTemplate close them.
		/// </summary>
		private static readonly string _dummyHeaderTemplate =
			"namespace {0} {{" + Environment.NewLine +
			" public class ProcessSchemaClass {{" + Environment.NewLine +
			" public void {1}() {{" + Environment.NewLine;

		/// <summary>
		/// Placeholder {0} is the namespace, {1} the using lines placed inside it, {2} the schema
		/// name as a partial class, and {3} the method signature. Like the general header, it
		/// leaves three blocks open.
		/// </summary>
		private static readonly string _dummyMethodHeader =
			"namespace {0} {{" + Environment.NewLine +
			"{1} public partial class {2} {{" + Environment.NewLine +
			" {3} {{" + Environment.NewLine;

		/// <summary>
		/// This string is never passed to string.Format, so it emits three literal closing braces.
		/// </summary>
		private const string DummyFooterTemplate = " }}}";

		#endregion

		#region Methods: Private

		private static string GetNamespace(UserConnection userConnection) {
			return userConnection.ProcessSchemaManager.Namespace;
		}
		/// <summary>
		/// Takes the first "namespace X " match, where X is letters, digits and dots, and strips
		/// the keyword. For example, "namespace A.B\n{" gives "A.B", and no match gives an empty
		/// string.
		/// </summary>
		private static string GetNamespace(string src) {
			return Regex.Match(src,
				@"(namespace)\s+([A-Z]|\.|[a-z]|[0-9])+\s")
				.Value.Replace(@"namespace ", string.Empty).Trim();
		}

		private static string ConvertClassesToPartial(string src) {
			// The whitespace after "class", even a line break, is replaced by a single space.
			return Regex.Replace(src, "(public class)\\s", "public partial class ");
		}

		private static string GetSignatureScript(Process.ProcessSchema schema,
			string methodName) {
			var method = schema.Methods.FindByName(methodName);
			// A name that is not one of the schema's methods is taken for a script task and gets
			// the fixed bool signature with a ProcessExecutingContext argument.
			return method == null ? GetScriptTaskSignature(methodName) : GetSignature(method);
		}

		private static string GetScriptTaskSignature(string name) {
			return "public bool " + name + "(ProcessExecutingContext context)";
		}

		/// <summary>
		/// Emits no access modifier, only "override " when set, then the return type, name and
		/// arguments. An override Foo returning void with (string a, params object[] b) gives
		/// "override void Foo(string a, params object[] b)".
		/// </summary>
		private static string GetSignature(SchemaMethod method) {
			string signature = string.Empty;
			if (method.IsOverride) {
				signature += "override ";
			}
			signature = signature + method.ResultValueTypeName + " ";
			signature = signature + method.Name + "(";
			bool addSpacePrefix = false;
			for (int i = 0; i < method.Arguments.Count; i++) {
				var argument = method.Arguments[i];
				signature = signature +
					(addSpacePrefix ? ", " : string.Empty) +
					(argument.IsParams ? "params " : string.Empty);
				signature = signature + argument.ValueTypeName + " " + argument.Name;
				// The flag turns on after every argument except the last, so ", " precedes each
				// argument but the first.
				addSpacePrefix = !(i == method.Arguments.Count - 1);
			}
			signature += ")";
			return signature;
		}

		private static string GetMethodHeader(Process.ProcessSchema schema, string methodName, string src) {
			return string.Format(_dummyMethodHeader, GetNamespace(src), GetSrcUsingStrings(src),
				schema.Name, GetSignatureScript(schema, methodName));
		}

		private static string GetSrcUsingStrings(string src) {
			string result = Environment.NewLine;
			// Collects each "using X;" directive whose name is letters, digits and dots, one per
			// line after a leading line break.
			MatchCollection matchesUsing = Regex.Matches(src, @"(using)\s+([A-Z]|\.|[a-z]|[0-9])+;");
			for (int i = 0; i < matchesUsing.Count; i++) {
				result = result + matchesUsing[i].Value + Environment.NewLine;
			}
			return result;
		}

		private static string[] GetAdvancedDummySource(Guid schemaUId,
			string targetMethodName, string targetMethodBody, UserConnection userConnection) {
			var schema = FindSchemaInstance(schemaUId, userConnection) as Process.ProcessSchema;
			string src = GetSchemaSource(schemaUId, userConnection);
			string footer = "{ throw new NotImplementedException(); }" + Environment.NewLine;
			// Hide source.
			MatchCollection matches = Regex.Matches(src, @"\#region Methods:[\w\W]*?\#endregion");
			// A region that mentions "private " or "protected " anywhere is dropped whole.
			// Otherwise each access-modified signature in it is kept with a body that throws
			// NotImplementedException, and a region with no such signature stays as it is.
			for (int i = 0; i < matches.Count; i++) {
				string methodString = matches[i].Value;
				MatchCollection matchesKeyWords = Regex.Matches(methodString, @"(public|internal|protected|private)\s+[^\(]+\([^\)]*\)");
				string methodSource = Environment.NewLine;
				if (methodString.IndexOf("private ", StringComparison.Ordinal) > -1 ||
					methodString.IndexOf("protected ", StringComparison.Ordinal) > -1) {
					src = src.Replace(methodString, methodSource);
				}
				else {
					for (int j = 0; j < matchesKeyWords.Count; j++) {
						methodSource = methodSource + matchesKeyWords[j].Value + footer;
					}
					if (matchesKeyWords.Count > 0) {
						src = src.Replace(methodString, methodSource);
					}
				}
			}
			// Classes become partial before the header is appended, so the header's partial class
			// can join the schema's own class. The header's namespace and usings are then read
			// from this same text.
			src = ConvertClassesToPartial(src) + Environment.NewLine;
			src += GetMethodHeader(schema, targetMethodName, src);
			return GetFragmentedSource(src, targetMethodBody);
		}

		private static string[] GetGeneralDummySource(string targetMethodName,
			string targetMethodBody, UserConnection userConnection) {
			// Wraps the body in a void, argument-less method of a fixed ProcessSchemaClass in the
			// process schema manager's namespace.
			return new [] {
				string.Format(_dummyHeaderTemplate, GetNamespace(userConnection), targetMethodName),
				targetMethodBody,
				DummyFooterTemplate
			};
		}

		/// <summary>
		/// Searches the four managers in this order and stops at the first design item with the
		/// UId. A process-based instance with an events process schema yields that schema instead,
		/// and an instance that is not a Schema yields null.
		/// </summary>
		public static Schema FindSchemaInstance(Guid uid, UserConnection userConnection) {
			var managers = new List<string>();
			managers.Add("EntitySchemaManager");
			managers.Add("ProcessUserTaskSchemaManager");
			managers.Add("ProcessSchemaManager");
			managers.Add("PageSchemaManager");
			SchemaManagerProvider provider = userConnection.Workspace.SchemaManagerProvider;
			foreach (string name in managers) {
				// ISchemaManager: GetManager returns it (SchemaManager is generic here).
				ISchemaManager schemaManager = provider.GetManager(name);
				ISchemaManagerItem schemaDesignItem = schemaManager.FindDesignItem(userConnection, uid);
				if (schemaDesignItem != null) {
					var processBasedSchema = schemaDesignItem.Instance as Process.ProcessBasedSchema;
					if (processBasedSchema != null && processBasedSchema.EventsProcessSchema != null) {
						return processBasedSchema.EventsProcessSchema;
					}
					return schemaDesignItem.Instance as Schema;
				}
			}
			return null;
		}

		#endregion

		#region Methods: Public

		public static string[] GetFragmentedSource(string fullSrc, string methodSrc) {
			return new [] {
				fullSrc,
				methodSrc,
				DummyFooterTemplate
			};
		}

		public static string[] GetFragmentedDummySource(Guid schemaUId, Process.ProcessSchema schema, Guid targetMethodUId, UserConnection userConnection,
			IntelliSenseExtMode extMode = IntelliSenseExtMode.Advanced) {
			string[] result = null;
			// Returns null when no method of the schema has the UId.
			SchemaMethod targetMethod = schema.Methods.FirstOrDefault(m => m.UId == targetMethodUId);
			if (targetMethod != null) {
				string targetMethodName = targetMethod.Name;
				string targetMethodBody = targetMethod.Body;
				result = GetFragmentedDummySource(schemaUId, targetMethodName, targetMethodBody, userConnection, extMode);
			}
			return result;
		}

		public static string[] GetFragmentedDummySource(Guid schemaUId,
			string targetMethodName, string targetMethodBody, UserConnection userConnection,
			IntelliSenseExtMode extMode = IntelliSenseExtMode.Advanced) {
			string[] result = null;
			// A mode other than General or Advanced leaves the result null.
			switch (extMode) {
				case IntelliSenseExtMode.General:
					result = GetGeneralDummySource(targetMethodName, targetMethodBody, userConnection);
					break;
				case IntelliSenseExtMode.Advanced:
					result = GetAdvancedDummySource(schemaUId,
						targetMethodName, targetMethodBody, userConnection);
					break;
			}
			return result;
		}

		public static string GetSchemaSource(Guid schemaUId, UserConnection userConnection) {
			var src = string.Empty;
			// Returns an empty string when the manager gives no stream; otherwise the text is read
			// as UTF-8.
			using (Stream stream = userConnection.EntitySchemaManager.GetSchemaSource(schemaUId, userConnection)) {
				if (stream == null) {
					return src;
				}
				using (StreamReader sr = new StreamReader(stream, System.Text.Encoding.UTF8)) {
					src = sr.ReadToEnd();
				}
				stream.Flush();
			}
			return src;
		}

		#endregion
	}

	// Enum IntelliSenseExtMode: CodeGenerationEnums.cs declares it too, one copy compiles.
}
