/*
 * Records the first argument of unqualified or this-qualified Set calls with two arguments and
 * generic Get calls with one argument, when that argument is a string literal. An argument that is
 * itself a call is logged as an error instead. A nested syntax walker writes into the public
 * Matches and Errors collections as it visits each invocation. Results accumulate across Visit
 * calls.
 */
using System.Collections.Generic;
using System.Linq;
using Microsoft.CodeAnalysis;
using Microsoft.CodeAnalysis.CSharp;
using Microsoft.CodeAnalysis.CSharp.Syntax;

namespace Norlelia.CodeAnalyzer
{
	internal class PropertyAccessMethodWalker : ISyntaxWalker
	{
		private readonly InternalPropertyAccessMethodWalker _walker;

		public PropertyAccessMethodWalker() : this(null, null)
		{
		}

		/// <summary>
		/// Existing collections may be passed to pool results from several walks; null gets a new
		/// empty one.
		/// </summary>
		public PropertyAccessMethodWalker(HashSet<string> matches, List<string> errors)
		{
			Matches = matches ?? new HashSet<string>();
			Errors = errors ?? new List<string>();
			// The inner walker shares these same instances, so callers read its results through
			// Matches and Errors.
			_walker = new InternalPropertyAccessMethodWalker(Matches, Errors);
		}

		public HashSet<string> Matches { get; }

		public List<string> Errors { get; }

		public void Visit(SyntaxNode node) => _walker.Visit(node);

		private class InternalPropertyAccessMethodWalker : CSharpSyntaxWalker
		{
			private readonly HashSet<string> _matches;

			private readonly List<string> _errors;

			/// <summary>
			/// Token depth makes the walk descend down to tokens, though only invocation nodes are
			/// acted on.
			/// </summary>
			internal InternalPropertyAccessMethodWalker(HashSet<string> matches, List<string> errors)
				: base(SyntaxWalkerDepth.Token)
			{
				_matches = matches;
				_errors = errors;
			}

			private bool CheckPropertyAccessMethod(InvocationExpressionSyntax node, SimpleNameSyntax methodNameNode,
				string expectedMethodName, int expectedArgumentsCount)
			{
				var invocationMethodName = methodNameNode.Identifier.ToString();
				var invocationArguments = node.ArgumentList.ChildNodes().OfType<ArgumentSyntax>().ToList();
				// Set(a, b) has two direct argument children, so both name and count must agree
				// before anything is recorded.
				if ((invocationMethodName == expectedMethodName) && (invocationArguments.Count == expectedArgumentsCount))
				{
					var argument = invocationArguments.First();
					// ToString keeps the quote marks, so Set("Name", v) adds "Name" with its
					// quotes; the set drops repeats.
					if (ValidateLiteralArgumentKind(argument, SyntaxKind.StringLiteralExpression))
					{
						_matches.Add(argument.ToString());
						return true;
					}
					if (argument.ChildNodes().First() is InvocationExpressionSyntax)
					{
						_errors.Add($"{node} - Invalid argument kind");
						return true;
					}
				}
				// Other argument forms, such as variables, record nothing and return false.
				return false;
			}

			private bool ValidateLiteralArgumentKind(ArgumentSyntax argument, SyntaxKind kind)
			{
				// Only a direct literal child counts, so interpolated or concatenated strings give
				// false.
				var literalExpression = argument.ChildNodes().OfType<LiteralExpressionSyntax>().FirstOrDefault();
				return literalExpression?.IsKind(kind) ?? false;
			}

			private void TryCheckGenericGetMethod(InvocationExpressionSyntax node,
				SyntaxNode genericNode)
			{
				var genericMethodNameNode = genericNode.ChildNodes().OfType<GenericNameSyntax>().FirstOrDefault();
				if (genericMethodNameNode != null)
				{
					CheckPropertyAccessMethod(node, genericMethodNameNode, "Get", 1);
				}
			}

			private bool TryCheckSetMethod(InvocationExpressionSyntax node, SyntaxNode memberAccessNode)
			{
				var methodNameNode = memberAccessNode.ChildNodes().OfType<IdentifierNameSyntax>().FirstOrDefault();
				return (methodNameNode != null) &&
				       CheckPropertyAccessMethod(node, methodNameNode, "Set", 2);
			}

			public override void VisitInvocationExpression(InvocationExpressionSyntax node)
			{
				var memberAccessNode = node.ChildNodes().OfType<MemberAccessExpressionSyntax>().FirstOrDefault();
				// For obj.Set(...), the else branch finds no name among the invocation's direct
				// children, so nothing is matched.
				if ((memberAccessNode != null) &&
				    (memberAccessNode.ChildNodes().First().IsKind(SyntaxKind.ThisExpression)))
				{
					// Get is tried only when the Set check recorded nothing.
					if (!TryCheckSetMethod(node, memberAccessNode))
					{
						TryCheckGenericGetMethod(node, memberAccessNode);
					}
				}
				else
				{
					if (!TryCheckSetMethod(node, node))
					{
						TryCheckGenericGetMethod(node, node);
					}
				}
				// Continuing into the children also visits calls nested inside arguments.
				base.VisitInvocationExpression(node);
			}
		}
	}
}
