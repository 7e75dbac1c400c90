using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaColumnUsageType
	{
		General,
		// The name that SysSettings uses for the columns that hold the data (the general ones).
		Data = General,
		Advanced,
		None
	}
}
