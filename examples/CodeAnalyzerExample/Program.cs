using System;
using Norlelia.CodeAnalyzer;

namespace CodeAnalyzerExample
{
	/// <summary>
	/// Analyzes the C# snippet given as the first argument (or a built-in one) and prints the property
	/// names found in Set/Get calls and the invalid calls.
	/// </summary>
	internal static class Program
	{
		private static void Main(string[] args)
		{
			string code = args.Length > 0 ? args[0]
				: "Set(\"Name\", \"Ann\"); var age = Get<int>(\"Age\"); this.Set(GetName(), 1);";
			ICodeAnalyzer analyzer = new CSharpCodeAnalyzer(code);
			ISyntaxWalker walker = new PropertyAccessMethodWalker();
			analyzer.Analyze(walker);
			foreach (string match in walker.Matches)
			{
				Console.WriteLine("found: " + match);
			}
			foreach (string error in walker.Errors)
			{
				Console.WriteLine("error: " + error);
			}
		}
	}
}
