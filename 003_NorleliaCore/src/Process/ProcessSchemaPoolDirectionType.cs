/*
 * Gives the orientation of a schema pool: vertical or horizontal.
 */
namespace Norlelia.Core.Process
{
	public enum ProcessSchemaPoolDirectionType
	{
		Vertical,
		Horizontal,
	}
}
