/*
 * Enumerates the kinds of expression a query column can be, from a source column alias to raw SQL
 * text.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum QueryColumnExpressionType
	{
		SourceColumnAlias,
		Asterisk,
		Const,
		Parameter,
		SubSelect,
		Case,
		Function,
		ArithmeticOperation,
		SqlText
	}
}
