/*
 * Creates a runtime ProcessFlowElement from a schema element.
 */
namespace Norlelia.Core.Process
{
	interface IProcessElementFactory
	{
		ProcessFlowElement CreateProcessElement(BaseProcessSchemaElement schemaElement);
	}
}
