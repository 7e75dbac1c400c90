/*
 * Enumerates kinds of administration unit, from organisation and department down to user and
 * portal user.
 */
using Norlelia.Common;
namespace Norlelia.Core.DB
{
	public enum SysAdminUnitType
	{
		Organisation,
		Department,
		Manager,
		Team,
		User,
		SelfServicePortalUser
	}
}
