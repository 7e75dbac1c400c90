using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum QuerySourceExpressionType
	{
		SchemaName,
		SubSelect,
		SqlText
	}
}
