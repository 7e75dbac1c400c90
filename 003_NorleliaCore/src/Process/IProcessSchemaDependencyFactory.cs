/*
 * Supplies a flow schema generator, an enumerator over schema elements, and an element factory for
 * each component set.
 */
namespace Norlelia.Core.Process
{
	using System.Collections.Generic;

	interface IProcessSchemaDependencyFactory
	{
		IFlowSchemaGenerator FlowSchemaGenerator { get; }

		IEnumerator<BaseProcessSchemaElement> ElementsEnumerator { get; }

		IProcessElementFactory CreateProcessElementFactory(ProcessComponentSet process);
	}
}
