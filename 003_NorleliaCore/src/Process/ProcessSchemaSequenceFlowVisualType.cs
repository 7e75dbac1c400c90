/*
 * Sets how a sequence flow line is drawn: as a polyline, an automatic polyline or a curve.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessSchemaSequenceFlowVisualType
	{
		Polyline,
		AutoPolyline,
		Curve
	}
}
