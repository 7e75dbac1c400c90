/*
 * Lists the system values usable as a column default: current time or user data, or a generated
 * identifier, plain or sequential.
 */
using Norlelia.Common;
using Norlelia.Core.DB;
namespace Norlelia.Core.Entities
{
	public enum EntitySchemaColumnDefSourceSystemValueSource
	{
		CurrentTime,
		CurrentDate,
		CurrentDateTime,
		CurrentUser,
		CurrentUserContact,
		CurrentUserAccount,
		GenerateUId,
		GenerateSequentialUId
	}
}
