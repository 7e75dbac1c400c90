using Norlelia.Common;
using Norlelia.Core.DB;
using Norlelia.Core.Configuration;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaColumnUsageType
	{
		General,
		Advanced,
		None
	}
}
