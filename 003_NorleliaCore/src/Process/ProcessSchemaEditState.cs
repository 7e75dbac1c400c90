/*
 * Lists the editor's interaction modes: plain and zoom selecting, shifting the view horizontally
 * or vertically, and one add mode for each element, flow or parameter kind.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessSchemaEditState
	{
		Selecting,
		ZoomInSelecting,
		HorizontalShift,
		VerticalShift,
		AddSequenceFlow,
		AddTask,
		AddEvent,
		AddGateway,
		AddGroup,
		AddLaneSet,
		AddLane,
		AddSubProcess,
		AddEventSubProcess,
		AddDataObject,
		AddTextAnnotation,
		AddAssociation,
		AddParameter,
	}
}
