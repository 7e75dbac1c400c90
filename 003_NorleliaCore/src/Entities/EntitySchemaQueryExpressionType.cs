/*
 * Lists the kinds of expression in an entity schema query: column, function, parameter, subquery,
 * or arithmetic.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaQueryExpressionType
	{
		SchemaColumn,
		Function,
		Parameter,
		SubQuery,
		ArithmeticOperation
	}
}
