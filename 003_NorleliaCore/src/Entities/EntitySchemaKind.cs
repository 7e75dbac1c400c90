using Norlelia.Common;
using Norlelia.Common.Json;
using Norlelia.Core.DB;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaKind
	{
		General,
		RecordRight,
		// The name that EntityDataSource uses, for the same kind.
		RecordRights = RecordRight,
		TrackChangesInDB,
		Localization
	}
}
