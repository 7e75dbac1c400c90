/*
 * Runs C# snippets through CSharpCodeAnalyzer with a PropertyAccessMethodWalker and checks which
 * name arguments of Set and Get calls it collects and which calls it reports as errors.
 */
using Norlelia.CodeAnalyzer;
using Xunit;

namespace Norlelia.Tests.CodeAnalyzer
{
	public class PropertyAccessMethodWalkerTests
	{
		private static PropertyAccessMethodWalker Analyze(string code)
		{
			var walker = new PropertyAccessMethodWalker();
			new CSharpCodeAnalyzer(code).Analyze(walker);
			return walker;
		}

		[Fact]
		public void FindsSetAndGetNamesAndReportsNameGivenByCall()
		{
			// Literal names from Set, this.Set and generic Get, including a Get nested as an
			// argument, are matched in source order with their quotes kept; a name produced by a
			// call is an error, not a match.
			var walker = Analyze("Set(\"X\", 1); var y = Get<int>(\"Y\"); this.Set(\"Z\", Get<string>(\"X\")); Set(Name(), 2);");
			Assert.Equal(new[] { "\"X\"", "\"Y\"", "\"Z\"" }, walker.Matches);
			Assert.Equal(new[] { "Set(Name(), 2) - Invalid argument kind" }, walker.Errors);
		}

		[Fact]
		public void IgnoresVariablesAndOtherMethods()
		{
			// A name held in a variable, a non-generic Get and any other method yield neither
			// matches nor errors.
			var walker = Analyze("var n = \"X\"; Set(n, 1); Get(\"Y\"); Other(\"Z\", 1);");
			Assert.Empty(walker.Matches);
			Assert.Empty(walker.Errors);
		}
	}
}
