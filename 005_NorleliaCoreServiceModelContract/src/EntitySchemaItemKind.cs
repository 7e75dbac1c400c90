/*
 * Two entity schema item kinds, General and RecordRight, numbered 0 and 1 by default.
 */
namespace Norlelia.Core.ServiceModelContract
{
	public enum EntitySchemaItemKind
	{
		General,
		RecordRight
	}
}
