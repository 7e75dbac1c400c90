/*
 * Tells whether a user-defined function returns a scalar or a table.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum UserDefinedFunctionReturnType
	{
		Scalar,
		Table
	}
}
