/*
 * Process element metadata that adds a BPMN element name.
 */
namespace Norlelia.Core.Process
{
	using Norlelia.Common;
	using Norlelia.Core.Entities;

	public interface IProcessElementMetaInfo : IProcessParametersMetaInfo, IMetaItem
	{
		string BpmnElementName { get; }
	}
}
