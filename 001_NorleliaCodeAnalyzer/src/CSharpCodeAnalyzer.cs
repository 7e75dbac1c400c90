/*
 * Parses the given source text once, as a script, into a syntax tree, and lets any walker traverse
 * it from the root.
 */
using Microsoft.CodeAnalysis.CSharp;

namespace Norlelia.CodeAnalyzer
{
	internal class CSharpCodeAnalyzer : ICodeAnalyzer
	{
		private readonly Microsoft.CodeAnalysis.SyntaxTree _syntaxTree;

		public CSharpCodeAnalyzer(string code)
		{
			// Script kind lets top-level statements parse without an enclosing class or method.
			var codeOptions = new CSharpParseOptions(kind: Microsoft.CodeAnalysis.SourceCodeKind.Script);
			_syntaxTree = CSharpSyntaxTree.ParseText(code, codeOptions);
		}

		public void Analyze(ISyntaxWalker walker)
		{
			walker.Visit(_syntaxTree.GetRoot());
		}
	}
}
