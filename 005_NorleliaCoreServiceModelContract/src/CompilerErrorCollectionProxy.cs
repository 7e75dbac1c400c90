/*
 * CompilerErrorCollection subclass whose KnownType lets serialization accept the CompilerError
 * items it holds.
 */
namespace Norlelia.Core.ServiceModelContract
{
	using System.CodeDom.Compiler;
	using System.Runtime.Serialization;

	[KnownType(typeof(CompilerError))]
	public class CompilerErrorCollectionProxy : CompilerErrorCollection
	{
	}
}
