/*
 * Visiting a node fills Matches with distinct found strings and Errors with messages.
 */
using System.Collections.Generic;
using Microsoft.CodeAnalysis;

namespace Norlelia.CodeAnalyzer
{
	public interface ISyntaxWalker
	{
		HashSet<string> Matches { get; }

		List<string> Errors { get; }

		void Visit(SyntaxNode node);
	}
}
