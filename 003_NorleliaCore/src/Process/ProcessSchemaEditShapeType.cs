/*
 * Lists the shapes a process schema editor can draw: square, circle, rhomb, bent corner and
 * cylinder.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessSchemaEditShapeType
	{
		Square,
		Circle,
		Rhomb,
		BendCorner,
		Cylinder,
	}
}
