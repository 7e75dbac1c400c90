/*
 * Sorts the items the element manager handles into flow kinds, events (including two
 * non-interrupting event kinds), tasks and user tasks, gateways, annotations, groups, lanes,
 * sub-processes, data and references.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessSchemaElementManagerItemKind
	{
		SequenceFlow,
		DefaultFlow,
		ConditionalFlow,
		DataFlow,
		MessageFlow,
		Event,
		EventSubProcessNonInterruptingEvent,
		IntermediateBoundaryNonInterruptingEvent,
		Task,
		UserTask,
		Gateway,
		Association,
		Group,
		TextAnnotation,
		LaneSet,
		Lane,
		SubProcess,
		EventSubProcess,
		Data,
		Reference
	}
}
