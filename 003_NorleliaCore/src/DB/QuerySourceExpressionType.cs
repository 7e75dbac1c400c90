using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum QuerySourceExpressionType
	{
		SchemaName,
		SubSelect,
		SqlText,
		// The name HintsHelper uses for the source of a table (a schema name).
		Table = SchemaName
	}
}
