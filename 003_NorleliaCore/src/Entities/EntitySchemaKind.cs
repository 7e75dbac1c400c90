using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core.DB;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaKind
	{
		General,
		RecordRight,
		TrackChangesInDB,
		Localization
	}
}
