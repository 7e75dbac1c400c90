-- Tables of the process engine (Norlelia.Core.Process): the intermediate events a running process waits at.
-- A process waiting for a signal has a row here; throwing the signal completes the element of that row.

CREATE TABLE IF NOT EXISTS "SysProcessIntermediateEvent" (
	"Id" uuid PRIMARY KEY DEFAULT gen_random_uuid(),
	"CreatedOn" timestamp NULL, "CreatedById" uuid NULL, "ModifiedOn" timestamp NULL, "ModifiedById" uuid NULL,
	"SysProcessElementId" uuid NOT NULL,
	"Message" varchar(250) NOT NULL DEFAULT ''
);

-- Roles of the users that their admin units give (DBEngine.GetAdminUnitListWithoutUserTypesQuery reads it
-- when a system setting is read for the user, e.g. the process engine's MaxLoopCount).
CREATE TABLE IF NOT EXISTS "SysUserInRole" (
	"Id" uuid PRIMARY KEY,
	"SysUserId" uuid NOT NULL,
	"SysRoleId" uuid NOT NULL
);
