/*
 * Lets callers run a syntax walker over code that the implementation holds.
 */
namespace Norlelia.CodeAnalyzer
{
	public interface ICodeAnalyzer
	{
		void Analyze(ISyntaxWalker walker);
	}
}
